/*
 * Tests for the news parts of the app: the latest-news carousel on HomePage1, the paged news list,
 * the per-category list, push notifications and failing news requests. They check the static lists
 * the pages fill (TheNews, TheCategories), the rendered text and the navigation stack. An
 * interstitial ad is expected before an article opened from a title. Once no ad is loaded
 * (UseUpInterstitial), the article opens without "[anuncio]". Data comes from the default radio
 * data file, or from a file the test writes and edits between taps to make single requests fail.
 */
using System;
using System.IO;
using System.Linq;
using RaldeTro.Views;
using Xamarin.Forms;
using Xunit;

namespace RaldeTro.Tests
{
    public class NewsTests : AppTest
    {
        /// <summary>
        /// Article with id 103. Its image and title are both tapped in the tests below.
        /// </summary>
        const string Article103 = "https://noticias.raldetro.example/?p=103";

        [Fact]
        public void HomePage1_FillsLatestNewsCarousel()
        {
            var phone = Start();

            var first = HomePage1.TheNews.First();
            Assert.Equal(4, HomePage1.TheNews.Count);
            // Every category is followed by " - ", so one category gives "Local - " and two give
            // "Cultura - Local - ".
            Assert.Equal(("marzo 05, 2021", "Local - "), (first.Date, first.Categories));
            Assert.Equal("Cultura - Local - ", HomePage1.TheNews[2].Categories);
            var screen = phone.Render();
            Assert.Contains("Inauguran el nuevo mercado municipal", screen);
            // "(cargando…)" is the loading indicator, so its absence shows that loading finished.
            Assert.DoesNotContain("(cargando…)", screen);
        }

        [Fact]
        public void HomePage1_NewsImageOpensArticleAtOnce()
        {
            var phone = Start();

            // Tapping the image, found by its URL, opens the article directly, with no ad.
            phone.Tap("https://noticias.raldetro.example/img/103.jpg");

            Assert.Equal(Article103, ((UrlWebViewSource)((WebView)((NewsDetailPage)phone.CurrentPage).Content).Source).Url);
            Assert.DoesNotContain("[anuncio]", Output());
        }

        [Fact]
        public void HomePage1_NewsTitleShowsInterstitialThenOpensArticleOnce()
        {
            var phone = Start();

            phone.Tap("Festival de teatro llega a la ciudad");
            Assert.Contains("[anuncio] intersticial mostrado y cerrado", Output());
            Assert.Contains("<web " + Article103 + ">", phone.Render());
            phone.Back();
            // The ad was already shown for the previous tap, so this tap must push just one
            // article page: a stack of home page plus article, 2 in all.
            phone.Tap("El club local gana el clásico del fin de semana");

            Assert.Equal(2, phone.CurrentPage.Navigation.NavigationStack.Count);
            Assert.Contains("<web https://noticias.raldetro.example/?p=102>", phone.Render());
            phone.Back();
            // With no interstitial loaded, the next title tap must open the article with no
            // "[anuncio]" line.
            UseUpInterstitial();
            phone.Tap("Festival de teatro llega a la ciudad");
            Assert.Contains("<web " + Article103 + ">", phone.Render());
            Assert.DoesNotContain("[anuncio]", Output());
        }

        [Fact]
        public void NewsPage_LoadsMorePagesUntilTheEnd()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Noticias");
            Assert.Equal(new[] { "Local", "Deportes", "Cultura", "Música" }, NewsPage.TheCategories.Select(c => c.Categoria));
            Assert.Equal(4, NewsPage.TheNews.Count);

            // The first page gives 4 news items, and three more loads bring the list to 13.
            phone.Tap("- Cargar más -");
            phone.Tap("- Cargar más -");
            phone.Tap("- Cargar más -");
            Assert.Equal(13, NewsPage.TheNews.Count);
            Assert.Equal("Nuevo horario del transporte público", NewsPage.TheNews.Last().Title);
            // Clears the buffer so the toast below can only come from the fourth tap.
            Output();
            phone.Tap("- Cargar más -");

            // When no more news comes, the count stays at 13, a toast is shown, and the button
            // changes its text and is disabled.
            Assert.Equal(13, NewsPage.TheNews.Count);
            Assert.Contains("[toast] No hay más noticias", Output());
            Assert.Contains("[ No hay más noticias ] (desactivado)", phone.Render());
        }

        [Fact]
        public void NewsPage_ArticleShowsInterstitialThenOpens()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Noticias");

            phone.Tap("Festival de teatro llega a la ciudad");

            Assert.Contains("[anuncio] intersticial mostrado y cerrado", Output());
            Assert.Contains("<web " + Article103 + ">", phone.Render());
            phone.Back();
            UseUpInterstitial();
            phone.Tap("El club local gana el clásico del fin de semana");
            Assert.Contains("<web https://noticias.raldetro.example/?p=102>", phone.Render());
            Assert.DoesNotContain("[anuncio]", Output());
        }

        [Fact]
        public void NewsCategoryPage_ListsTheCategoryPageByPage()
        {
            var phone = Start();
            phone.OpenFlyoutItem("Noticias");

            phone.Tap("Deportes");
            Assert.Equal("Deportes", phone.CurrentPage.Title);
            // Only the three Deportes items come back, in this order.
            Assert.Equal(new[] { "102", "106", "110" }, NewsCategoryPage.TheNews.Select(n => n.Id));
            phone.Tap("- Cargar más -");
            Assert.Contains("[ No hay más noticias ] (desactivado)", phone.Render());
            Assert.Contains("[toast] No hay más noticias", Output());
            phone.Tap("La selección juvenil clasifica al torneo regional");

            Assert.Contains("<web https://noticias.raldetro.example/?p=106>", phone.Render());
            // The stack is the news page, the category page and the article, 3 in all.
            Assert.Equal(3, phone.CurrentPage.Navigation.NavigationStack.Count);
            phone.Back();
            UseUpInterstitial();
            phone.Tap("La selección juvenil clasifica al torneo regional");
            // After Back the stack holds 2 pages. Getting 3 again means one article was pushed,
            // without an ad.
            Assert.Equal(3, phone.CurrentPage.Navigation.NavigationStack.Count);
        }

        [Fact]
        public void PushNotification_NextHomePageOpensTheArticleOnce()
        {
            var phone = Start();

            // The notification's article is opened by the next home page shown, here HomePage2
            // through Radio. Back returns to that page.
            phone.OpenNotification(Article103);
            phone.OpenFlyoutItem("Radio");
            Assert.Contains("<web " + Article103 + ">", phone.Render());
            phone.Back();

            Assert.IsType<HomePage2>(phone.CurrentPage);
        }

        [Fact]
        public void RefusedApiKey_ShowsNoNewsAndStopsTheSpinner()
        {
            // A key the server refuses: both news lists stay empty, the loading indicator stops,
            // and the news page shows no load-more button.
            App._ApiKey = "clave-equivocada";

            var phone = Start();

            Assert.Contains("[toast] No hay noticias", Output());
            Assert.Empty(HomePage1.TheNews);
            Assert.DoesNotContain("(cargando…)", phone.Render());
            phone.OpenFlyoutItem("Noticias");
            Assert.Empty(NewsPage.TheNews);
            Assert.DoesNotContain("Cargar más", phone.Render());
            Assert.DoesNotContain("(cargando…)", phone.Render());
        }

        [Fact]
        public void ServerErrorPage_AtStart_ShowsNoNewsWithoutClosing()
        {
            // A file holding only "{" is not valid JSON, so the first news request fails while the
            // app keeps running.
            var data = DataFile("{");

            var phone = Start(data);

            Assert.Contains("[toast] No hay noticias", Output());
            Assert.DoesNotContain("(cargando…)", phone.Render());
            phone.OpenFlyoutItem("Noticias");
            Assert.Empty(NewsPage.TheNews);
            Assert.DoesNotContain("(cargando…)", phone.Render());
        }

        [Fact]
        public void ServerErrorPage_LoadMoreComesBackAndAsksForTheSamePage()
        {
            // The data file copied next to the test binaries. Its text is written back after each
            // deliberate failure.
            var good = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "radio-data.json"));
            var data = DataFile(good);
            var phone = Start(data);
            phone.OpenFlyoutItem("Noticias");

            File.WriteAllText(data, "{");
            phone.Tap("- Cargar más -");
            // A failed load-more shows an error toast. The next load must ask for the same page.
            Assert.Contains("[toast] Error: ", Output());
            File.WriteAllText(data, good);
            phone.Tap("- Cargar más -");
            // Index 4 is the first item after the initial 4, so "105" shows the failed page was
            // requested again and not skipped.
            Assert.Equal("105", NewsPage.TheNews[4].Id);

            File.WriteAllText(data, "{");
            phone.Tap("Deportes");
            // The category page's first request fails here, but its loading indicator still stops.
            Assert.DoesNotContain("(cargando…)", phone.Render());
            File.WriteAllText(data, good);
            phone.Tap("- Cargar más -");
            // After the repaired file, load-more must return the category's first page, the one
            // whose request failed.
            Assert.Equal(new[] { "102", "106", "110" }, NewsCategoryPage.TheNews.Select(n => n.Id));
        }
    }
}
