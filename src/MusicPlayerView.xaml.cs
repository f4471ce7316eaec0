/*
 * Shows the current song of a radio stream and drives the single play/pause button of the shared
 * CrossMediaManager player. The constructor may start the stream, depending on a stored
 * preference, then loads the song details, subscribes to player state changes and sets the button
 * glyph from the current state. A timer repeats the details load every 30 seconds. A click reads
 * the player state as a string and either plays App._stream or pauses it, locking the button while
 * it waits. UpdateDetails asks the metadata API for the song, then copies the title, artist and
 * image to the labels and to the player's current queue item.
 */
using System;
using MediaManager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MusicPlayerView : ContentView
    {
        public MusicPlayerView()
        {
            // InitializeComponent must run first, because every later step touches BtnReproductor,
            // songName, artistName or songImage.
            InitializeComponent();
            
            //Verificar si esta configurado la reproduccion
            AutoPlay();

            //Actualizar metaData de la canción 
            UpdateDetails();

            //Actualizar button de acuerdo al estado del Player
            CrossMediaManager.Current.StateChanged += (sender, e) =>                
            {             
                // The handler stays attached to the shared player. Playing gets one glyph, and
                // every other state gets the other glyph.
                if (e.State == MediaManager.Player.MediaPlayerState.Playing)
                {
                    BtnReproductor.Text = "\uF04C";
                }
                else
                {
                    BtnReproductor.Text = "\uF04B";
                }
            };

            // Sets the glyph for the state the player already has, before any StateChanged event
            // arrives.
            Validar_estado_player();

            //Actualizar metedata de la canción cada 30 segundos
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(30), () =>
            {
                UpdateDetails();
                // Returning true keeps the timer repeating. Returning false would stop it after
                // its first run.
                return true;
            });
        }

        public void Validar_estado_player()
        {
            string status = CrossMediaManager.Current.State.ToString();
            // The state is compared by its enum name. A state other than these three leaves the
            // button text unchanged.
            if (status == "Stopped" || status == "Paused")
            {
                BtnReproductor.Text = "\uF04B";
            }
            else if (status == "Playing")
            {
                BtnReproductor.Text = "\uF04C";
            }
        }

        async void OnButtonClicked(object sender, EventArgs args)
        {
            string status = CrossMediaManager.Current.State.ToString();
            if (status == "Stopped" || status == "Paused")
            {
                // The button is emptied and disabled while Play is awaited, so repeated taps
                // cannot start it again. The spinner runs in its place.
                BtnReproductor.Text = "";
                BtnReproductor.IsEnabled = false;
                mainActivityIndicator.IsRunning = true;                
                CrossMediaManager.Current.Speed = 1;
                await CrossMediaManager.Current.Play(App._stream);                
                mainActivityIndicator.IsRunning = false;
                BtnReproductor.Text = "\uF04C";
                BtnReproductor.IsEnabled = true;
            }
            else if (status == "Playing")
            {
                BtnReproductor.Text = "";
                BtnReproductor.IsEnabled = false;
                mainActivityIndicator.IsRunning = true;
                await CrossMediaManager.Current.Pause();
                mainActivityIndicator.IsRunning = false;
                BtnReproductor.Text = "\uF04B";
                BtnReproductor.IsEnabled = true;
            }
            else
            {
                // Any other state neither plays nor pauses. It only shows a long alert with the
                // state name through the IMessage service.
                DependencyService.Get<IMessage>().LongAlert("Actualizando Estado de Transmisión ==> " + status);
            }
        }

        async void AutoPlay()
        {
            // The default is false, so the stream starts only when the key has been stored as
            // true.
            if (Xamarin.Essentials.Preferences.Get("reproduccion_automatica", false))
            {
                CrossMediaManager.Current.Speed = 1;
                await CrossMediaManager.Current.Play(App._stream);
            }
        }

        async void UpdateDetails()
        {
            try
            {
                // For example, a radio id of 5 ends the URL with "/api/mobile/metaData?radio=5".
                string _url = App._apiUrl + "/api/mobile/metaData?radio="+ App._radioId;
                System.Net.Http.HttpResponseMessage result;
                using (var client = new System.Net.Http.HttpClient())
                {
                    client.DefaultRequestHeaders.Add("X-API-KEY", App._ApiKey);
                    var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, _url);

                    result = await client.SendAsync(message);
                }
                var status = result.StatusCode;
                // Blocks until the body is read. This is possible because the response was already
                // received before the client was disposed.
                string resultContent = result.Content.ReadAsStringAsync().Result;

                JObject.Parse(resultContent).TryGetValue("status", out var status_connexion);
                JObject.Parse(resultContent).TryGetValue("message", out var message_connexion);
                // Both HTTP 200 and a JSON "status" of true are required. A JSON boolean converts
                // to the text "True". A missing "status" key leaves a null that throws here.
                if ((status.ToString() == "OK") && ((status_connexion.ToString()) == "True"))
                {
                    JObject.Parse(resultContent).TryGetValue("data", out var data_connexion);
                    JObject.Parse(data_connexion.ToString()).TryGetValue("metaData", out var metaData);
                    JObject.Parse(metaData.ToString()).TryGetValue("artist", out var metaArtist);
                    JObject.Parse(metaData.ToString()).TryGetValue("title", out var metaTitle);
                    JObject.Parse(metaData.ToString()).TryGetValue("albumImage", out var albumImage);
                    songName.Text = metaTitle.ToString();
                    artistName.Text = metaArtist.ToString();
                    songImage.Source = albumImage.ToString();

                    // The current queue item receives the new title and artist, and the same image
                    // URL in each of its image properties, before the extractor update and the
                    // notification refresh.
                    CrossMediaManager.Current.Queue.Current.IsMetadataExtracted = false;
                    CrossMediaManager.Current.Queue.Current.Title = metaTitle.ToString();
                    CrossMediaManager.Current.Queue.Current.Artist = metaArtist.ToString();
                    CrossMediaManager.Current.Queue.Current.AlbumImage = albumImage.ToString();
                    CrossMediaManager.Current.Queue.Current.AlbumImageUri = albumImage.ToString();
                    CrossMediaManager.Current.Queue.Current.DisplayImage = albumImage.ToString();
                    CrossMediaManager.Current.Queue.Current.DisplayImageUri = albumImage.ToString();
                    CrossMediaManager.Current.Queue.Current.Image = albumImage.ToString();
                    CrossMediaManager.Current.Queue.Current.ImageUri = albumImage.ToString();
                    await CrossMediaManager.Current.Extractor.UpdateMediaItem(CrossMediaManager.Current.Queue.Current);
                    CrossMediaManager.Current.Notification.UpdateNotification();
                }
                else
                {
                   // Shows the server's "message". If that key is absent, the null throws and the
                   // error is only logged.
                   DependencyService.Get<IMessage>().LongAlert(message_connexion.ToString());
                }
            }
            catch (Exception e)
            {                
                // Any failure, such as network, parsing, a missing key or no current queue item,
                // is only logged. The timer tries again 30 seconds later.
                Console.WriteLine("Error en Metadata:" + e);
            }
        }
    }
}
