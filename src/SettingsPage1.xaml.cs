/*
 * Settings page that stores an auto-play flag and a shutdown timer in Xamarin.Essentials
 * Preferences. OnAppearing calls GetSettings, which copies the stored values back into the
 * switches and the label. Turning the timer switch on opens a popup. Its picker choice becomes a
 * close time when Confirmar is clicked, while Cancelar or switching the timer off clears the flag.
 * Setting IsToggled from code also raises the Toggled handlers, so each handler must cope with
 * being called by GetSettings.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage1 : ContentPage
    {
        /// <summary>
        /// Close time worked out by ConfirmarButton_Clicked and then saved as text.
        /// </summary>
        DateTime TiempoApagado;
        public SettingsPage1() => InitializeComponent();

        protected override void OnAppearing() => GetSettings();

        async void TemporizadorSwitch_Ontoggle(object sender, ToggledEventArgs e)
        {
            if (e.Value == false)
            {
                labelTemporizador.Text = "Cerrar la APP según selección de tiempo";
                await DisplayAlert("Estado Temporizador", "El temporizador se ha desactivado", "OK");
                Preferences.Set("temporizador", false); //Guardamos el estado en las preferencias
                // The placeholder date is only parsed by GetSettings while the "temporizador" flag
                // is true, so it is never read back.
                Preferences.Set("tiempo_temporizador", "2000-01-01");
            }
            else
            {
                // Nothing is saved yet; the timer flag is only stored once Confirmar or Cancelar
                // is clicked.
                popupTemporizadorView.IsVisible = true;
            }
        }

        private void ReproduccionAutomaticaSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // GetSettings showing the saved value is no change by the user.
            if (e.Value == Preferences.Get("reproduccion_automatica", false)) return;
            if (e.Value)
            {
                DependencyService.Get<IMessage>().LongAlert("- Se activó la reproducción automática -");
                Preferences.Set("reproduccion_automatica", true);
                return;
            }

            DependencyService.Get<IMessage>().LongAlert("- Se desactivó la reproducción automática -");
            Preferences.Set("reproduccion_automatica", false);
        }

        void GetSettings()
        {
            bool reproduccion_automatica = Preferences.Get("reproduccion_automatica", false);
            bool temporizador = Preferences.Get("temporizador", false);
            string tiempo_temporizador = Preferences.Get("tiempo_temporizador", "00:00");

            if (reproduccion_automatica == true) { SwitchAutoPlay.IsToggled = true; }
            else { SwitchAutoPlay.IsToggled = false; }

            if (temporizador == true)
            {
                SwitchTemporizador.IsToggled = true;
                // Parses the text written by ConfirmarButton_Clicked with DateTime.ToString().
                DateTime horaCierre = DateTime.Parse(tiempo_temporizador);
                labelTemporizador.Text = "La aplicación se cerrará a las " + horaCierre.ToString("HH:mm");
                // Setting IsToggled above raised TemporizadorSwitch_Ontoggle, which showed the
                // popup, so it is hidden again here.
                popupTemporizadorView.IsVisible = false;
                return;
            }

            SwitchTemporizador.IsToggled = false;
        }

        private void CancelarButton_Clicked(object sender, EventArgs e)
        {
            SwitchTemporizador.IsToggled = false;
            // Clears the choice so the popup opens with no selection next time.
            PickerTemporizador.SelectedIndex = -1;
            Preferences.Set("temporizador", false);
            Preferences.Set("tiempo_temporizador", "2000-01-01");
            popupTemporizadorView.IsVisible = false;
        }

        private void ConfirmarButton_Clicked(object sender, EventArgs e)
        {
            var data = PickerTemporizador.SelectedItem as string;
            if (data == null) return;
            PickerTemporizador.SelectedIndex = -1;
            // Items are expected to begin with a minute count and a space, so for "15 minutos"
            // parts[0] is "15".
            var parts = data.Split(' ');

            TiempoApagado = DateTime.Now.AddMinutes(Convert.ToInt32(parts[0]));
            // Drops the seconds, for example 10:57:37 becomes 10:57:00, so the stored time matches
            // the HH:mm text on the label.
            TiempoApagado = TiempoApagado.AddSeconds(-TiempoApagado.Second);
            labelTemporizador.Text = "La aplicación se cerrará a las " + TiempoApagado.ToString("HH:mm");
            popupTemporizadorView.IsVisible = false;

            Preferences.Set("temporizador", true);
            Preferences.Set("tiempo_temporizador", TiempoApagado.ToString());
        }
    }
}
