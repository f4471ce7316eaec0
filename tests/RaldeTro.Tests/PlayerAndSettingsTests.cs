/*
 * Tests for the radio player and the settings page. Playback is checked through
 * CrossMediaManager.Current's state and queue, and through the play/pause glyph that every page's
 * player bar renders. "Now playing" is read from the data file and refreshed when the phone clock
 * is advanced 30 seconds. Settings and the sleep timer are checked through Preferences, which
 * AppTest points at a file of each test's own, so a second Start in the same test sees what the
 * first stored. Closing the app is seen through phone.Closed.
 */
using System;
using System.IO;
using MediaManager;
using MediaManager.Player;
using RaldeTro.Views;
using Xamarin.Essentials;
using Xunit;

namespace RaldeTro.Tests
{
    public class PlayerAndSettingsTests : AppTest
    {
        [Fact]
        public void Player_PlaysAndPausesTheStream_GlyphFollowsTheState()
        {
            var phone = Start();

            phone.Tap("{f04b}");
            Assert.Equal((MediaPlayerState.Playing, App._stream), (CrossMediaManager.Current.State, CrossMediaManager.Current.Queue.Current.MediaUri));
            // The rendered glyph swaps after the tap. The same glyph is then checked on the Radio
            // and category pages, because the player state is shared.
            Assert.Contains("{f04c}  *", phone.Render());
            phone.OpenFlyoutItem("Radio");
            Assert.Contains("{f04c}  *", phone.Render());
            phone.OpenFlyoutItem("Noticias");
            phone.Tap("Deportes");
            Assert.Contains("{f04c}  *", phone.Render());
            phone.Tap("{f04c}");

            Assert.Equal(MediaPlayerState.Paused, CrossMediaManager.Current.State);
            Assert.Contains("{f04b}  *", phone.Render());
        }

        [Fact]
        public void NowPlaying_ShowsTheSongAndUpdatesEvery30Seconds()
        {
            // The data is copied to a temp file so the song title can be changed without touching
            // the file next to the binaries.
            var data = Path.GetTempFileName();
            File.Copy(Path.Combine(AppContext.BaseDirectory, "radio-data.json"), data, true);
            var phone = Start(data);
            Assert.Contains("Camino al sol" + Environment.NewLine + "Los Andariegos", phone.Render());
            phone.Tap("{f04b}");

            File.WriteAllText(data, File.ReadAllText(data).Replace("Camino al sol", "Luna de abril"));
            // Advancing the clock 30 seconds triggers the refresh that reads the changed title.
            phone.Advance(TimeSpan.FromSeconds(30));

            Assert.Contains("Luna de abril" + Environment.NewLine + "Los Andariegos", phone.Render());
            // The refresh also updates the current queue item's title and metadata flag and prints
            // a "[notificación]" line.
            Assert.Equal(("Luna de abril", true), (CrossMediaManager.Current.Queue.Current.Title, CrossMediaManager.Current.Queue.Current.IsMetadataExtracted));
            Assert.Contains("[notificación] Luna de abril - Los Andariegos", Output());
            File.Delete(data);
        }

        [Fact]
        public void AutoPlay_IsStoredAndStartsTheStreamOnTheNextStart()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Configuración");
            phone.Tap("SwitchAutoPlay");
            Assert.Contains("[toast] - Se activó la reproducción automática -", Output());
            // Turning auto-play on only stores the setting; the stream stays stopped until the
            // next start.
            Assert.Equal(MediaPlayerState.Stopped, CrossMediaManager.Current.State);
            // The preferences file path stays the same for the whole test, so the new Start reads
            // the stored auto-play setting.
            phone.Dispose();

            phone = Start();

            Assert.Equal((MediaPlayerState.Playing, App._stream), (CrossMediaManager.Current.State, CrossMediaManager.Current.Queue.Current.MediaUri));
            phone.OpenFlyoutItem("Configuración");
            Assert.Contains("Switch SwitchAutoPlay: activado", phone.Render());
        }

        [Fact]
        public void SleepTimer_ConfirmStoresTheTimeAndCancelClearsIt()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Configuración");
            phone.Tap("SwitchTemporizador");
            phone.Pick("15 Minutos");
            phone.Tap("Confirmar");

            var time = DateTime.Parse(Preferences.Get("tiempo_temporizador", ""));
            Assert.True(Preferences.Get("temporizador", false));
            // The end time is stored as text. It is now plus 15 minutes, but read a moment later,
            // so it lies between 14 and 15 minutes ahead.
            Assert.InRange((time - DateTime.Now).TotalMinutes, 14, 15);
            Assert.Contains("La aplicación se cerrará a las " + time.ToString("HH:mm"), phone.Render());

            // Tapping the switch again turns the timer off: an alert is shown and the preferences
            // are reset to false and "2000-01-01".
            phone.Tap("SwitchTemporizador");
            Assert.Contains("[alerta] Estado Temporizador: El temporizador se ha desactivado [OK]", Output());
            Assert.Equal((false, "2000-01-01"), (Preferences.Get("temporizador", true), Preferences.Get("tiempo_temporizador", "")));
            phone.Tap("SwitchTemporizador");
            phone.Pick("5 Minutos");
            // Cancel leaves both preferences as they were and closes the picker, so "Confirmar" is
            // no longer rendered.
            phone.Tap("Cancelar");
            Assert.Equal((false, "2000-01-01"), (Preferences.Get("temporizador", true), Preferences.Get("tiempo_temporizador", "")));
            Assert.DoesNotContain("Confirmar", phone.Render());
        }

        [Fact]
        public void SleepTimer_ClosesTheAppOnceTheTimeHasPassed()
        {
            // Stored before Start, so the app finds an active timer 5 minutes ahead.
            Preferences.Set("temporizador", true);
            Preferences.Set("tiempo_temporizador", DateTime.Now.AddMinutes(5).ToString());
            var phone = Start();
            phone.Advance(TimeSpan.FromSeconds(10));
            Assert.False(phone.Closed);
            // Moving the stored time a minute into the past makes the next 10-second check close
            // the app.
            Preferences.Set("tiempo_temporizador", DateTime.Now.AddMinutes(-1).ToString());

            phone.Advance(TimeSpan.FromSeconds(10));

            Assert.True(phone.Closed);
            Assert.Equal((false, "2000-01-01"), (Preferences.Get("temporizador", true), Preferences.Get("tiempo_temporizador", "")));
            phone.Dispose();
            // A new start does not close at once, because closing reset the timer preferences.
            Assert.False(Start().Closed);
        }

        [Fact]
        public void Salir_ShowsTheInterstitialThenClosesTheApp()
        {
            var phone = Start();

            phone.OpenFlyoutItem("Salir");

            Assert.Contains("[anuncio] intersticial mostrado y cerrado", Output());
            Assert.True(phone.Closed);
        }

        [Fact]
        public void NoInternetPage_CerrarAppClosesTheApp()
        {
            Environment.SetEnvironmentVariable("PHONE_OFFLINE", "1");
            var phone = Start();

            phone.Tap("Cerrar APP");

            Assert.True(phone.Closed);
        }

        [Fact]
        public void PlayerBranches_UnknownStateAndRefusedMetaData_ShowToasts()
        {
            App._ApiKey = "clave-equivocada";
            var phone = Start();
            Assert.Contains("[toast] API key inválida", Output());
            Assert.Contains("- Cargando -", phone.Render());

            // Buffering is neither playing nor paused, so the tap only shows a toast with the
            // state and leaves it unchanged.
            CrossMediaManager.Current.SetState(MediaPlayerState.Buffering);
            phone.Tap("{f04b}");

            Assert.Contains("[toast] Actualizando Estado de Transmisión ==> Buffering", Output());
            Assert.Equal(MediaPlayerState.Buffering, CrossMediaManager.Current.State);
        }

        [Fact]
        public void SleepTimer_ConfirmWithNothingPickedStoresNothing()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Configuración");
            phone.Tap("SwitchTemporizador");

            // Confirming with no time picked stores nothing and keeps the picker dialog open.
            phone.Tap("Confirmar");

            Assert.False(Preferences.Get("temporizador", false));
            Assert.Contains("[ Confirmar ]", phone.Render());
        }
    }
}
