/*
 * Shows a page whose button asks the user for microphone access through Xamarin.Essentials
 * permissions.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecordMessage : ContentPage
    {
        public RecordMessage()
        {
            InitializeComponent();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Clicked handlers run on the UI thread, which the permission request needs in order
            // to show its prompt.
            await Permissions.RequestAsync<Permissions.Microphone>();
        }
    }
}
