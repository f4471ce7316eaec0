/*
 * Shows a Xamarin.Forms news page that loads categories and the latest news for the current radio
 * from the mobile API into two static observable collections bound to lists. The constructor calls
 * fillNewsContent, which clears both collections and starts GetNewsContent; the load more button
 * then appends later pages with a per-instance page counter. Tapping a news item shows the
 * interstitial preloaded in OnAppearing and opens the article when the ad closes. Tapping a
 * category opens its category page.
 */
using MarcTron.Plugin;
using Newtonsoft.Json.Linq;
using RaldeTro.Models;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : ContentPage
    {
        /// <summary>
        /// Static, so every NewsPage instance reads and clears the same two collections; creating a
        /// new page empties what an earlier one showed.
        /// </summary>
        private static ObservableCollection<Categories> _theCategories;
        private static ObservableCollection<News> _theNews;

        public static ObservableCollection<Categories> TheCategories
        {
            // Created lazily on first access and never set back to null, so callers never see
            // null.
            get { return _theCategories ?? (_theCategories = new ObservableCollection<Categories>()); }
        }

        public static ObservableCollection<News> TheNews
        {
            get { return _theNews ?? (_theNews = new ObservableCollection<News>()); }
        }

        /// <summary>
        /// Per instance, starting at 1, so the first load more tap asks for page 2; fillNewsContent
        /// does not reset it.
        /// </summary>
        public int counterPageNews = 1;

        public NewsPage()
        {
            InitializeComponent();
            fillNewsContent();
        }

        protected override void OnAppearing()
        {
            // Runs on each appearance, so a new interstitial is requested every time the page
            // comes back into view, ready for MainNews_ItemTapped.
            myAds.AdsId = App._admob_banner;
            CrossMTAdmob.Current.LoadInterstitial(App._admob_intersticial);
        }

        public void fillNewsContent()
        {
            // Clearing first stops a reload from appending a second copy of the same categories
            // and news.
            TheCategories.Clear();
            TheNews.Clear();
            mainActivityIndicator.IsRunning = true;
            loadMore.IsVisible = false;
            // GetNewsContent returns at its first await, so the ItemsSource lines below run before
            // any data arrives; items added later reach the lists through the collections' change
            // notifications.
            GetNewsContent(App._radioId);
            MainCategories.ItemsSource = TheCategories;
            MainNews.ItemsSource = TheNews;
        }

        /// <summary>
        /// async void, so an exception here (network failure, missing JSON field) can't reach the
        /// caller; like loadMore_Clicked, it wraps its work in try/catch.
        /// </summary>
        public async void GetNewsContent(string radio)
        {
            //GET REQUEST
            string url = App._apiUrl + "/api/mobile/getNewsContent?radio=" + radio;

            try
            {
                HttpResponseMessage response;
                // A new client per request, disposed right after SendAsync; the body is still read
                // from the response afterwards.
                using (var client = new HttpClient())
                {
                    // The API key header goes on every request; both methods that call the API add
                    // it.
                    client.DefaultRequestHeaders.Add("X-API-KEY", App._ApiKey);
                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    response = await client.SendAsync(request);
                }
                var statusCode = response.StatusCode;
                var responseBody = response.Content.ReadAsStringAsync().Result;
                // If the reply has no "status" key, status stays null and status.ToString()
                // throws, which lands in the catch as "No hay noticias".
                JToken status; JObject.Parse(responseBody).TryGetValue("status", out status);

                // Both checks must hold: HTTP 200 (whose enum name is "OK") and a JSON boolean
                // true, which Json.NET renders as "True".
                if (statusCode.ToString() == "OK" && status.ToString() == "True")
                {
                    JToken data;
                    JObject.Parse(responseBody).TryGetValue("data", out data);
                    // data must be an object holding the categoriesNews and lastNews arrays; a
                    // missing key leaves the token null and the next parse throws.
                    JToken categoriesNews; JObject.Parse(data.ToString()).TryGetValue("categoriesNews", out categoriesNews);
                    JToken lastNews; JObject.Parse(data.ToString()).TryGetValue("lastNews", out lastNews);

                    foreach (JToken item in JArray.Parse(categoriesNews.ToString()))
                    {
                        // Each category needs "id" and "name"; a missing one throws, and
                        // categories already added stay in the list.
                        JToken id; JObject.Parse(item.ToString()).TryGetValue("id", out id);
                        JToken name; JObject.Parse(item.ToString()).TryGetValue("name", out name);
                        TheCategories.Add(new Categories()
                        {
                            Id = id.ToString(),
                            Categoria = name.ToString()
                        });
                    }

                    foreach (JToken item in JArray.Parse(lastNews.ToString()))
                    {
                        JToken id; JObject.Parse(item.ToString()).TryGetValue("id", out id);
                        JToken date; JObject.Parse(item.ToString()).TryGetValue("date", out date);
                        JToken categories; JObject.Parse(item.ToString()).TryGetValue("categories", out categories);
                        JToken link; JObject.Parse(item.ToString()).TryGetValue("link", out link);
                        JToken title; JObject.Parse(item.ToString()).TryGetValue("title", out title);
                        JToken excerpt; JObject.Parse(item.ToString()).TryGetValue("excerpt", out excerpt);
                        JToken image; JObject.Parse(item.ToString()).TryGetValue("image", out image);
                        // image must be an object with source_url; an item without one ends the
                        // loop by exception, keeping the items added before it.
                        JToken source_url; JObject.Parse(image.ToString()).TryGetValue("source_url", out source_url);

                        // Parsed with the device's current culture, so the server's date text must
                        // be readable in that culture.
                        DateTime dateTime = Convert.ToDateTime(date.ToString());
                        // Builds "<Spanish month name> dd, yyyy", e.g. month "marzo", day 5 and a
                        // four-digit year give "marzo 05, " followed by the year; only the month
                        // name is forced to Spanish.
                        string newDate = dateTime.ToString("MMMM", new CultureInfo("es-ES")) + dateTime.ToString(" dd") + ", " + dateTime.ToString("yyyy");
                        string arrayCategories = "";

                        foreach (JToken item2 in JArray.Parse(categories.ToString()))
                        {
                            JToken name; JObject.Parse(item2.ToString()).TryGetValue("name", out name);
                            // Every name is followed by " - ", so categories A and B give "A - B -
                            // ", with the separator also after the last one.
                            arrayCategories = arrayCategories + name.ToString() + " - ";
                        }

                        TheNews.Add(new News()
                        {
                            Id = id.ToString(),
                            Date = newDate,
                            Categories = arrayCategories,
                            Link = link.ToString(),
                            Title = title.ToString(),
                            Excerpt = excerpt.ToString(),
                            Image = source_url.ToString()
                        });
                    }
                    // The button appears only on success; on failure the spinner stops and "load
                    // more" stays hidden.
                    mainActivityIndicator.IsRunning = false;
                    loadMore.IsVisible = true;
                }
                else
                {
                    mainActivityIndicator.IsRunning = false;
                    // Reached on a non-200 reply or a status that is not true.
                    DependencyService.Get<IMessage>().LongAlert("No hay noticias");
                }
            }
            catch (Exception)
            {
                // No network, or a reply that is not the expected JSON: shown as no news.
                mainActivityIndicator.IsRunning = false;
                DependencyService.Get<IMessage>().LongAlert("No hay noticias");
            }
        }

        private async void loadMore_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Hiding the button while a page loads stops a second tap from starting an
                // overlapping request.
                loadMore.IsVisible = false;
                mainActivityIndicator.IsRunning = true;
                // Incremented before the request; an error puts it back, so the next tap asks for
                // the same page again.
                counterPageNews++;

                //GET REQUEST
                string url = App._apiUrl + "/api/mobile/getMoreNews?radio=" + App._radioId + "&category=&page=" + counterPageNews.ToString();

                // The category parameter is sent empty, so pages span all categories of the radio.
                HttpResponseMessage response;
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("X-API-KEY", App._ApiKey);
                    var request = new HttpRequestMessage(HttpMethod.Get, url);
                    response = await client.SendAsync(request);
                }
                var statusCode = response.StatusCode;
                var responseBody = response.Content.ReadAsStringAsync().Result;
                JToken status; JObject.Parse(responseBody).TryGetValue("status", out status);

                // Validar la respuesta 
                if (statusCode.ToString() == "OK" && status.ToString() == "True")
                {
                    JToken data;
                    JObject.Parse(responseBody).TryGetValue("data", out data);
                    // An empty moreNews array adds nothing and still shows the button enabled;
                    // only a failed status disables it.
                    JToken moreNews; JObject.Parse(data.ToString()).TryGetValue("moreNews", out moreNews);

                    foreach (JToken item in JArray.Parse(moreNews.ToString()))
                    {
                        JToken id; JObject.Parse(item.ToString()).TryGetValue("id", out id);
                        JToken date; JObject.Parse(item.ToString()).TryGetValue("date", out date);
                        JToken categories; JObject.Parse(item.ToString()).TryGetValue("categories", out categories);
                        JToken link; JObject.Parse(item.ToString()).TryGetValue("link", out link);
                        JToken title; JObject.Parse(item.ToString()).TryGetValue("title", out title);
                        JToken excerpt; JObject.Parse(item.ToString()).TryGetValue("excerpt", out excerpt);
                        JToken image; JObject.Parse(item.ToString()).TryGetValue("image", out image);
                        // Same item parsing as GetNewsContent; a change to the item format must be
                        // made in both loops.
                        JToken source_url; JObject.Parse(image.ToString()).TryGetValue("source_url", out source_url);

                        DateTime dateTime = Convert.ToDateTime(date.ToString());
                        string newDate = dateTime.ToString("MMMM", new CultureInfo("es-ES")) + dateTime.ToString(" dd") + ", " + dateTime.ToString("yyyy");
                        string arrayCategories = "";

                        foreach (JToken item2 in JArray.Parse(categories.ToString()))
                        {
                            JToken name; JObject.Parse(item2.ToString()).TryGetValue("name", out name);
                            arrayCategories = arrayCategories + name.ToString() + " - ";
                        }

                        TheNews.Add(new News()
                        {
                            Id = id.ToString(),
                            Date = newDate,
                            Categories = arrayCategories,
                            Link = link.ToString(),
                            Title = title.ToString(),
                            Excerpt = excerpt.ToString(),
                            Image = source_url.ToString()
                        });
                    }
                    loadMore.IsVisible = true;
                    mainActivityIndicator.IsRunning = false;
                }
                else
                {
                    mainActivityIndicator.IsRunning = false;
                    loadMore.IsVisible = true;
                    // The end of the list is shown as a disabled button with new text, so no
                    // further page is requested; the counter keeps the page that failed.
                    loadMore.IsEnabled = false;
                    loadMore.Text = "No hay más noticias";
                    DependencyService.Get<IMessage>().LongAlert("No hay más noticias");
                }
            }
            catch (Exception ex)
            {
                // Shows the exception text, stops the indicator and brings the button back to retry.
                counterPageNews--;
                mainActivityIndicator.IsRunning = false;
                loadMore.IsVisible = true;
                // Concatenating ex uses its ToString, so the alert carries the exception type,
                // message and stack trace.
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex);
            }
        }

        private async void MainNews_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            //Almancena valores instanciados desde listview
            var newsItem = e.Item as News;

            // With no interstitial loaded, no close event would come: the article opens at once.
            if (!CrossMTAdmob.Current.IsInterstitialLoaded())
            {
                // The return keeps the close handler below from being attached when no ad was
                // shown.
                await Navigation.PushAsync(new NewsDetailPage(newsItem.Link));
                return;
            }
            //reproduce Ads intersiticiales cargado previamente en OnAppearing()
            CrossMTAdmob.Current.ShowInterstitial();
            // Declared as null first so the lambda can refer to itself and unsubscribe; without
            // that, each later ad close would push another detail page, one for every earlier tap.
            EventHandler onInterstitialClosed = null;
            onInterstitialClosed = (s, args) =>
            {
                CrossMTAdmob.Current.OnInterstitialClosed -= onInterstitialClosed;
                //Navega a la vista newsdetailpage
                Navigation.PushAsync(new NewsDetailPage(newsItem.Link));
            };
            // Navigation happens only when the interstitial closes.
            CrossMTAdmob.Current.OnInterstitialClosed += onInterstitialClosed;

        }

        //Al tocar la categoria del carrouselview
        private async void TapGestureRecognizerCategory_Tapped(object sender, EventArgs e)
        {
            // The cast throws if the recognizer is attached to anything but a Label; its Text and
            // ClassId are passed on as the category page's two arguments.
            Label tappedLabel = (Label)sender;
            await Navigation.PushAsync(new NewsCategoryPage(tappedLabel.Text, tappedLabel.ClassId));
        }
    }
}
