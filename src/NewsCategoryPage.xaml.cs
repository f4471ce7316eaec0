/*
 * Lists the news of one category by fetching numbered pages from a web API and appending them to a
 * static collection bound to the list view. The constructor clears that collection and asks for
 * the first page, and each load-more tap asks for the next through the same method, which raises
 * the page counter before building the URL. Each JSON item becomes a News with a Spanish month
 * name in its date and its category names joined. Tapping an item opens its link in a detail page,
 * after an interstitial ad closes if one is loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using RaldeTro.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsCategoryPage : ContentPage
    {
        /// <summary>
        /// Static, so constructing another page replaces the value that this page's load-more taps
        /// also read.
        /// </summary>
        public static string CategoryId { get; set; }

        /// <summary>
        /// Starts at zero and is raised before each request, so the first request asks for page 1
        /// and each later one for the next.
        /// </summary>
        public int counterPageNews;

        static ObservableCollection<News> _theNews;
        /// <summary>
        /// Created on first read; being static, every instance binds the same collection, and each
        /// constructor's clear empties it for all of them.
        /// </summary>
        public static ObservableCollection<News> TheNews
        {
            get
            {
                if (_theNews == null)
                {
                    _theNews = new ObservableCollection<News>();
                }

                return _theNews;
            }
        }

        public NewsCategoryPage(string categoryName, string categoryId)
        {
            InitializeComponent();
            Title = categoryName;
            CategoryId = categoryId;
            // Runs at construction, so the first page is requested before the page is shown.
            fillNewsContent();
        }

        protected override void OnAppearing()
        {
            // Runs each time the page appears, so an interstitial is requested again, for example
            // after coming back from an article.
            myAds.AdsId = App._admob_banner;
            MarcTron.Plugin.CrossMTAdmob.Current.LoadInterstitial(App._admob_intersticial);
        }

        public void fillNewsContent()
        {
            TheNews.Clear();
            mainActivityIndicator.IsRunning = true;
            loadMore.IsVisible = false;

            // Not awaited: binding happens at once, and items added later reach the list through
            // the collection's change notifications.
            GetNewsContent(App._radioId, CategoryId);
            MainNews.ItemsSource = TheNews;
        }

        /// <summary>
        /// Async void, so callers cannot await it; every failure is handled in its own catch.
        /// </summary>
        public async void GetNewsContent(string radio, string category)
        {
            try
            {
                loadMore.IsVisible = false;
                mainActivityIndicator.IsRunning = true;
                counterPageNews = counterPageNews + 1;

                HttpResponseMessage responseMessage;
                string apiServicesURLMoreNews = App._apiUrl + "/api/mobile/getMoreNews?radio=" + App._radioId + "&category=" + category + "&page=" + counterPageNews;

                using (var httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Add("X-API-KEY", App._ApiKey);
                    var request = new HttpRequestMessage(HttpMethod.Get, apiServicesURLMoreNews);
                    responseMessage = await httpClient.SendAsync(request);
                }

                var statuscode = responseMessage.StatusCode;
                var result = responseMessage.Content.ReadAsStringAsync().Result;
                // If the key is absent, status is null, and when the HTTP code is OK the ToString
                // below throws into the catch.
                JObject.Parse(result).TryGetValue("status", out var status);

                // A JSON true converts to the text "True"; any other outcome is treated as the end
                // of the list.
                if (statuscode.ToString() == "OK" && status.ToString() == "True")
                {
                    JObject.Parse(result).TryGetValue("data", out var data);
                    JObject.Parse(data.ToString()).TryGetValue("moreNews", out var moreNews);
                    foreach (var item in JArray.Parse(moreNews.ToString()))
                    {
                        JObject.Parse(item.ToString()).TryGetValue("id", out var _id);
                        JObject.Parse(item.ToString()).TryGetValue("date", out var _date);
                        JObject.Parse(item.ToString()).TryGetValue("categories", out var _categories);
                        JObject.Parse(item.ToString()).TryGetValue("link", out var _link);
                        JObject.Parse(item.ToString()).TryGetValue("title", out var _title);
                        JObject.Parse(item.ToString()).TryGetValue("excerpt", out var _excerpt);
                        JObject.Parse(item.ToString()).TryGetValue("image", out var _image);
                        JObject.Parse(_image.ToString()).TryGetValue("source_url", out var _sourceurl);

                        // Parsed with the device's current culture; only the month name below is
                        // forced to Spanish.
                        DateTime dateTime = Convert.ToDateTime(_date.ToString());
                        // A date on day 5 of March gives "marzo 05, " followed by the four-digit
                        // year.
                        string formatedDate = dateTime.ToString("MMMM", new System.Globalization.CultureInfo("es-ES")) + dateTime.ToString(" dd") + ", " + dateTime.ToString("yyyy");

                        string cats = "";
                        foreach (var item2 in JArray.Parse(_categories.ToString()))
                        {
                            JObject.Parse(item2.ToString()).TryGetValue("name", out var _name);
                            // Categories A and B give "A - B - ", keeping the trailing separator;
                            // an empty array gives "".
                            cats += _name.ToString() + " - ";
                        }

                        TheNews.Add(new News
                        {
                            Id = _id.ToString(),
                            Date = formatedDate,
                            Categories = cats,
                            Link = _link.ToString(),
                            Title = _title.ToString(),
                            Excerpt = _excerpt.ToString(),
                            Image = _sourceurl.ToString()
                        });
                    }
                    // The button stays usable even when the page held no items.
                    loadMore.IsVisible = true;
                    mainActivityIndicator.IsRunning = false;
                }
                else
                {
                    mainActivityIndicator.IsRunning = false;
                    loadMore.IsVisible = true;
                    // Disabled, so no further page is requested; the counter is not lowered here.
                    loadMore.IsEnabled = false;
                    loadMore.Text = "No hay más noticias";
                    DependencyService.Get<IMessage>().LongAlert("No hay más noticias");
                }
            }
            catch (Exception ex)
            {
                // The page is asked for again on the next tap of the button brought back here.
                counterPageNews = counterPageNews - 1;
                mainActivityIndicator.IsRunning = false;
                loadMore.IsVisible = true;
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex);
            }
        }

        private void loadMore_Clicked(object sender, EventArgs e)
        {
            GetNewsContent(App._radioId, CategoryId);
        }

        private void MainNews_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var newsItem = e.Item as News;

            // With no interstitial loaded, no close event would come: the article opens at once.
            if (!MarcTron.Plugin.CrossMTAdmob.Current.IsInterstitialLoaded())
            {
                Navigation.PushAsync(new NewsDetailPage(newsItem.Link));
                return;
            }
            // Show an admob interstitial
            MarcTron.Plugin.CrossMTAdmob.Current.ShowInterstitial();
            // Declared before assignment so the lambda can unsubscribe itself, which limits each
            // subscription to one navigation and keeps later ad closes from opening this article.
            EventHandler onClosed = null;
            onClosed = (s, args) =>
            {
                MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialClosed -= onClosed;
                Navigation.PushAsync(new NewsDetailPage(newsItem.Link));
            };
            MarcTron.Plugin.CrossMTAdmob.Current.OnInterstitialClosed += onClosed;
        }
    }
}
