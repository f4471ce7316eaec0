/*
 * Home screen of a radio app: it shows a news list, a row of social network icons, a banner ad and
 * sharing, and it can close the app once a stored time has passed. The constructor calls
 * fillNewsContent, which clears the shared TheNews collection, starts GetNewsContent without
 * awaiting it and binds the list at once; GetNewsContent then fills the collection from the API as
 * replies arrive. Settings such as links, ad ids, title and logo are read from static App fields.
 * Taps on a news item open NewsDetailPage with the tapped view's ClassId, and a title tap may show
 * an interstitial first.
 */
using RaldeTro.Models;
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using System.Globalization;
using Plugin.FirebasePushNotification;
using MarcTron.Plugin;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage1 : ContentPage
    {
        /// <summary>
        /// Static, so one collection is shared by every HomePage1 instance and by any code using
        /// TheNews.
        /// </summary>
        private static ObservableCollection<News> _theNews;
        public static ObservableCollection<News> TheNews
        {
            // Created lazily on first access, so TheNews is never null.
            get { return _theNews ?? (_theNews = new ObservableCollection<News>()); }
        }
        public HomePage1()
        {
            InitializeComponent();
            #region FILLING NEWS VIEW
            fillNewsContent();
            #endregion
            fillSocial();

            // The callback always returns true, so it runs again every 10 seconds for the life of
            // the app.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                // "temporizador" turns the timer on; "tiempo_temporizador" holds the time at which
                // the app should close.
                if (Xamarin.Essentials.Preferences.Get("temporizador", false))
                {
                    // If the flag is set but no time was stored, the default lies in the past, so
                    // the app closes on the next tick.
                    DateTime dt = DateTime.Parse(Preferences.Get("tiempo_temporizador", "2000-01-01"));
                    if (DateTime.Compare(DateTime.Now, dt) >= 0)
                    {
                        Console.WriteLine("- SI DEBERÍA CERRARSE -");
                        // Both preferences are reset before closing, so the next launch does not
                        // close again at once.
                        Preferences.Set("temporizador", false);
                        Preferences.Set("tiempo_temporizador", "2000-01-01");
                        Task.Delay(3000).Wait();
                        DependencyService.Get<ICloseApplication>().Close();
                    }
                }
                else
                {
                    Console.WriteLine("- NO DEBERÍA CERRARSE -");
                    return true;
                }
                return true;
            });
        }

        protected override void OnAppearing()
        {
            // Loading the interstitial here lets NewsLabel_TappedAsync find one ready when a title
            // is tapped.
            myAds.AdsId = App._admob_banner;
            MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(App._admob_intersticial);

            tituloAPP.Text = App._titulo_app;
            logoImage.Source = App._logo;

            // forward_to_site is one-shot: it is cleared before the push, so coming back to this
            // page does not open the same site again.
            if (App.forward_to_site)
            {
                App.forward_to_site = false;
                NewsDetailPage ndp = new NewsDetailPage(App.forward_site_url);
                Navigation.PushAsync(ndp);
            }
        }

        public void fillNewsContent()
        {
            // Clearing first keeps a second call from adding items after the old ones.
            TheNews.Clear();
            mainActivityIndicator.IsRunning = true;
            // GetNewsContent is async void and is not awaited, so ItemsSource is set before any
            // item arrives; the ObservableCollection then updates the list as each item is added.
            GetNewsContent(App._radioId);
            MainNews.ItemsSource = TheNews;
        }

        public async void GetNewsContent(string radio)
        {
            // The radio id is appended to the query string as it is, with no encoding.
            string apiUrl = App._apiUrl + "/api/mobile/getNewsContent?radio=" + radio;

            HttpStatusCode statusCode;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Each request carries the app's API key in the X-API-KEY header.
                    httpClient.DefaultRequestHeaders.Add("X-API-KEY", App._ApiKey);
                    var request = new HttpRequestMessage(HttpMethod.Get, apiUrl);
                    var response = await httpClient.SendAsync(request);

                    statusCode = response.StatusCode;
                    var responseBody = response.Content.ReadAsStringAsync().Result;
                    JToken status;
                    JObject.Parse(responseBody).TryGetValue("status", out status);

                    // Both the HTTP status and the JSON "status" field must say success; either
                    // failing shows the no-news toast.
                    if (statusCode.ToString() == "OK" && status.ToString() == "True")
                    {
                        JToken data;
                        JObject.Parse(responseBody).TryGetValue("data", out data);

                        JToken lastNews;
                        // Expected shape: data.lastNews is an array of objects with id, date,
                        // categories, link, title, excerpt and an image object.
                        JObject.Parse(data.ToString()).TryGetValue("lastNews", out lastNews);

                        foreach (JObject item in JArray.Parse(lastNews.ToString()))
                        {
                            JToken id;
                            JObject.Parse(item.ToString()).TryGetValue("id", out id);
                            JToken date;
                            JObject.Parse(item.ToString()).TryGetValue("date", out date);
                            JToken categories;
                            JObject.Parse(item.ToString()).TryGetValue("categories", out categories);
                            JToken link;
                            JObject.Parse(item.ToString()).TryGetValue("link", out link);
                            JToken title;
                            JObject.Parse(item.ToString()).TryGetValue("title", out title);
                            JToken excerpt;
                            JObject.Parse(item.ToString()).TryGetValue("excerpt", out excerpt);
                            JToken image;
                            JObject.Parse(item.ToString()).TryGetValue("image", out image);
                            JToken source_url;
                            // A missing key leaves its token null, so the ToString call on it
                            // throws and the whole load goes to the catch block.
                            JObject.Parse(image.ToString()).TryGetValue("source_url", out source_url);


                            var theDate = Convert.ToDateTime(date.ToString());
                            // Produces the Spanish month name, a space and the two-digit day, then
                            // a comma and the four-digit year.
                            var newDate = theDate.ToString("MMMM", new CultureInfo("es-ES")) + theDate.ToString(" dd")
                                + ", " + theDate.ToString("yyyy");

                            // Every category name is followed by " - ", so categories "Local" and
                            // "Deportes" give "Local - Deportes - ".
                            var newCats = "";
                            foreach (JObject obCat in JArray.Parse(categories.ToString()))
                            {
                                JToken nameCat;
                                JObject.Parse(obCat.ToString()).TryGetValue("name", out nameCat);
                                newCats = newCats + nameCat.ToString() + " - ";
                            }

                            TheNews.Add(new News
                            {
                                Id = id.ToString(),
                                Date = newDate,
                                Categories = newCats,
                                Link = link.ToString(),
                                Title = title.ToString(),
                                Excerpt = excerpt.ToString(),
                                Image = source_url.ToString()
                            });
                        }
                        // The spinner stops here and on each failure below, which also shows a "No hay
                        // noticias" toast.
                        mainActivityIndicator.IsRunning = false;
                    }
                    else
                    {
                        mainActivityIndicator.IsRunning = false;
                        DependencyService.Get<IMessage>().LongAlert("No hay noticias");
                    }
                }
            }
            catch (Exception)
            {
                // No network, or a reply that is not the expected JSON: shown as no news.
                mainActivityIndicator.IsRunning = false;
                DependencyService.Get<IMessage>().LongAlert("No hay noticias");
            }
        }

        public void fillSocial()
        {
            // Each network's icon is added only when its App link is not an empty string; icons go
            // in the order Facebook, Twitter, Instagram, YouTube.
            if (App._facebook != "")
            {
                TapGestureRecognizer facebookTGR = new TapGestureRecognizer();
                facebookTGR.Tapped += (s, e) =>
                {
                    // Opens the configured link through Xamarin.Essentials Launcher; the returned
                    // task is not awaited.
                    Launcher.TryOpenAsync(App._facebook);
                };
                // Each icon is a 40 by 40 image with a tap recognizer, added to the socialNetworks
                // layout.
                Image imageFace = new Image
                {
                    Source = "facebook.png",
                    HeightRequest = 40,
                    WidthRequest = 40
                };
                imageFace.GestureRecognizers.Add(facebookTGR);
                socialNetworks.Children.Add(imageFace);
            }

            if (App._twitter != "")
            {
                TapGestureRecognizer twitterTGR = new TapGestureRecognizer();
                twitterTGR.Tapped += (s, e) =>
                {
                    Launcher.TryOpenAsync(App._twitter);
                };
                Image imageTwit = new Image
                {
                    Source = "twitter.png",
                    HeightRequest = 40,
                    WidthRequest = 40
                };
                imageTwit.GestureRecognizers.Add(twitterTGR);
                socialNetworks.Children.Add(imageTwit);
            }

            if (App._instagram != "")
            {
                TapGestureRecognizer instagramTGR = new TapGestureRecognizer();
                instagramTGR.Tapped += (s, e) =>
                {
                    Launcher.TryOpenAsync(App._instagram);
                };
                Image imageInst = new Image
                {
                    Source = "instagram.png",
                    HeightRequest = 40,
                    WidthRequest = 40
                };
                imageInst.GestureRecognizers.Add(instagramTGR);
                socialNetworks.Children.Add(imageInst);
            }

            if (App._youtube != "")
            {
                TapGestureRecognizer youtubeTGR = new TapGestureRecognizer();
                youtubeTGR.Tapped += (s, e) =>
                {
                    Launcher.TryOpenAsync(App._youtube);
                };
                Image imageYout = new Image
                {
                    Source = "youtube.png",
                    HeightRequest = 40,
                    WidthRequest = 40
                };
                imageYout.GestureRecognizers.Add(youtubeTGR);
                socialNetworks.Children.Add(imageYout);
            }
        }

        #region NAVIGATION
        private async void NewsImage_TappedAsync(object sender, EventArgs e)
        {
            // The tapped image's ClassId is passed to NewsDetailPage.
            Image newsItem = (Image)sender;
            await Navigation.PushAsync(new NewsDetailPage(newsItem.ClassId));
        }

        /// <summary>
        /// Tapping the title first shows the interstitial, if one is loaded; then navigation
        /// happens only in the close handler.
        /// </summary>
        private async void NewsLabel_TappedAsync(object sender, EventArgs e)
        {
            Label newsItem = (Label)sender;

            // With no interstitial loaded, navigation happens at once and no ad is shown.
            if (!CrossMTAdmob.Current.IsInterstitialLoaded())
            {
                await Navigation.PushAsync(new NewsDetailPage(newsItem.ClassId));
                return;
            }
            CrossMTAdmob.Current.ShowInterstitial();
            // Declared as null first so the lambda can refer to itself and unsubscribe.
            EventHandler onClosed = null;
            onClosed = (s, args) => 
            {
                // Unsubscribing keeps a later interstitial close from pushing this item's page a
                // second time.
                CrossMTAdmob.Current.OnInterstitialClosed -= onClosed;
                Navigation.PushAsync(new NewsDetailPage(newsItem.ClassId));
            };
            // The handler is attached after ShowInterstitial is called, and the page is pushed
            // only when the ad is closed.
            CrossMTAdmob.Current.OnInterstitialClosed += onClosed;

        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Sharing uses the app's share message as the text and the app title as the share
            // sheet title.
            var theMessage = new ShareTextRequest
            {
                Text = App._mensaje_compartir,
                Title = App._titulo_app
            };
            await Share.RequestAsync(theMessage);
        }
        #endregion
    }
}
