/*
 * Builds a Xamarin.Forms home page whose header, ad banner and icon rows come from static settings
 * on App. The constructor builds the social and contact icon rows once. Each row gets an image
 * only for a setting that is not an empty string, in the order the code checks them. Each time the
 * page appears it reapplies the banner id, interstitial, title and logo. It also consumes a
 * one-shot App flag that opens a news detail page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using MarcTron.Plugin;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage2 : ContentPage
    {
        public HomePage2()
        {
            InitializeComponent();
            // These run only here, not in OnAppearing, so each page instance adds its icons once;
            // running them again would add a second set of images.
            fillSocial();
            fillContact();
        }
        protected override void OnAppearing()
        {
            // These values are set on every appearance, so changes made to the App settings while
            // the page was hidden show when it returns.
            myAds.AdsId = App._admob_banner;

            CrossMTAdmob.Current.LoadInterstitial(App._admob_intersticial);

            tituloAPP.Text = App._titulo_app;
            logoImage.Source = App._logo;

            // The flag is cleared before the push because OnAppearing fires again when the user
            // comes back; without the reset the same detail page would be pushed again.
            if (App.forward_to_site == true)
            {
                App.forward_to_site = false;
                // The push is started without being awaited, so OnAppearing returns before
                // navigation finishes.
                Navigation.PushAsync(new NewsDetailPage(App.forward_site_url));
            }
        }

        /// <summary>
        /// Opens the platform share sheet with the app's share message as the text and the app
        /// title as the sheet title.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var request = new ShareTextRequest
            {
                Text = App._mensaje_compartir,
                Title = App._titulo_app
            };

            await Share.RequestAsync(request);
        }

        public void fillSocial()
        {
            // The icons come out in the order Facebook, Twitter, Instagram, YouTube, skipping any
            // whose setting is an empty string; each tap opens the stored URL through Launcher.
            if (App._facebook != "")
            {
                TapGestureRecognizer interactionTapGestureRecognizer = new TapGestureRecognizer();
                interactionTapGestureRecognizer.Tapped += (s, e) => {
                    Launcher.OpenAsync(App._facebook);
                };
                Image image = new Image { Source = "facebook.png", HeightRequest = 60, WidthRequest = 60 };
                image.GestureRecognizers.Add(interactionTapGestureRecognizer);
                socialNetworks.Children.Add(image);
            }

            if (App._twitter != "")
            {
                TapGestureRecognizer interactionTapGestureRecognizer = new TapGestureRecognizer();
                interactionTapGestureRecognizer.Tapped += (s, e) => {
                    Launcher.OpenAsync(App._twitter);
                };
                Image image = new Image { Source = "twitter.png", HeightRequest = 60, WidthRequest = 60 };
                image.GestureRecognizers.Add(interactionTapGestureRecognizer);
                socialNetworks.Children.Add(image);
            }

            if (App._instagram != "")
            {
                TapGestureRecognizer interactionTapGestureRecognizer = new TapGestureRecognizer();
                interactionTapGestureRecognizer.Tapped += (s, e) => {
                    Launcher.OpenAsync(App._instagram);
                };
                Image image = new Image { Source = "instagram.png", HeightRequest = 60, WidthRequest = 60 };
                image.GestureRecognizers.Add(interactionTapGestureRecognizer);
                socialNetworks.Children.Add(image);
            }

            if (App._youtube != "")
            {
                TapGestureRecognizer interactionTapGestureRecognizer = new TapGestureRecognizer();
                interactionTapGestureRecognizer.Tapped += (s, e) => {
                    Launcher.OpenAsync(App._youtube);
                };
                Image image = new Image { Source = "youtube.png", HeightRequest = 60, WidthRequest = 60 };
                image.GestureRecognizers.Add(interactionTapGestureRecognizer);
                socialNetworks.Children.Add(image);
            }
            
        }

        private void fillContact()
        {
            // Catch order matters here: the specific exceptions must come before the general
            // Exception, or their messages would never show. The alerts go through the IMessage
            // service resolved by DependencyService.
            if (App._telefono != "")
            {
                TapGestureRecognizer interactionTapGestureRecognizer = new TapGestureRecognizer();
                interactionTapGestureRecognizer.Tapped += async (s, e) =>
                {
                    try
                    {
                        // PhoneDialer.Open throws ArgumentNullException for a number it cannot use
                        // and FeatureNotSupportedException when the device has no dialer.
                        PhoneDialer.Open(App._telefono);
                    }
                    catch (ArgumentNullException)
                    {
                        DependencyService.Get<IMessage>().LongAlert("Número telefónico no Válido");
                    }
                    catch (Xamarin.Essentials.FeatureNotSupportedException)
                    {
                        DependencyService.Get<IMessage>().LongAlert("No se detectó un marcador telefónico en este dispositivpo");
                    }
                    catch (Exception)
                    {
                        DependencyService.Get<IMessage>().LongAlert("Error");
                    }
                };
                Image image = new Image { Source = "call.png", HeightRequest = 60, WidthRequest = 60 };
                image.GestureRecognizers.Add(interactionTapGestureRecognizer);
                contactUs.Children.Add(image);
            }

            if (App._whatsapp != "")
            {
                TapGestureRecognizer interactionTapGestureRecognizer = new TapGestureRecognizer();
                interactionTapGestureRecognizer.Tapped += async (s, e) => {
                    try
                    {
                        // The fixed parts of the message are already percent-encoded, while
                        // App._whatsapp and App._titulo_app are inserted as they are.
                        await Launcher.OpenAsync("https://api.whatsapp.com/send?phone=" + App._whatsapp + "&text=Hola%20amigos%20de%20" + App._titulo_app + "!%20Me%20gustar%C3%ADa%20...");
                    }
                    catch (Exception)
                    {
                        //an unexpected error occured
                        DependencyService.Get<IMessage>().LongAlert("Error");
                    }
                };
                // Contact icons use the same 60 by 60 size as the social icons, with the call icon
                // placed before WhatsApp.
                Image image = new Image { Source = "whatsapp.png", HeightRequest = 60, WidthRequest = 60 };
                image.GestureRecognizers.Add(interactionTapGestureRecognizer);
                contactUs.Children.Add(image);
            }
            
        }

    }
}
