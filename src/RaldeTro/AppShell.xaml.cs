/*
 * Builds the shell's flyout at construction from App._menus_app, creating each entry's page by
 * reflection from a class name under RaldeTro.Views and its icon from a hex code point. An exit
 * item comes last. It loads an interstitial ad, shows it once loaded, and closes the app through a
 * platform service after the ad is dismissed.
 */
using System;
using MarcTron.Plugin;
using RaldeTro.Controls;
using RaldeTro.Models;
using RaldeTro.Views;
using Xamarin.Forms;

namespace RaldeTro
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();

            // Removes whatever the XAML put in the shell, so the flyout holds only the items added
            // below.
            myshell.Items.Clear();

            MenuItem itemmenu;

            foreach (Menus menuapp in App._menus_app)
            {
                // Pagina must name a class in RaldeTro.Views with a parameterless constructor;
                // otherwise GetType returns null and CreateInstance throws.
                Type type_page = Type.GetType(string.Format("RaldeTro.Views.{0}", menuapp.Pagina));
                Page new_page = Activator.CreateInstance(type_page) as Page;

                // Icono is read as base-16, so "f015" becomes 0xF015 and then a single char glyph.
                string iconGlyph = string.Concat((char)Convert.ToInt32(menuapp.Icono, 16));

                FlyoutItemIconFont flyoutItem = new FlyoutItemIconFont
                {
                    Title = menuapp.Label,
                    IconGlyph = iconGlyph,
                    Items =
                        {
                            new ShellContent
                            {
                                Route = menuapp.Label,
                                ContentTemplate = new DataTemplate(() => new_page)
                            }
                        }
                };

                myshell.Items.Add(flyoutItem);
            }

            
            itemmenu = new MenuItem();
            itemmenu.Text = "Salir";
            itemmenu.IconImageSource = new FontImageSource { FontFamily = "FontAwesome", Glyph = "\uf52b", Color=Color.FromHex(App._color_primario), Size=60 };
            itemmenu.Clicked += (sender, e) => {
                showAdsToClose();
            };

            myshell.Items.Add(itemmenu);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        public void showAdsToClose()
        {
            // If the ad never loads, neither handler fires and the app stays open.
            CrossMTAdmob.Current.LoadInterstitial(App._admob_intersticial);

            // Each handler removes itself, so another tap on "Salir" doesn't add a second one.
            EventHandler onLoaded = null;
            onLoaded = (object s, EventArgs args) => {
                CrossMTAdmob.Current.OnInterstitialLoaded -= onLoaded;
                CrossMTAdmob.Current.ShowInterstitial();
            };
            CrossMTAdmob.Current.OnInterstitialLoaded += onLoaded;

            EventHandler onClosed = null;
            onClosed = (object s, EventArgs args) => {
                CrossMTAdmob.Current.OnInterstitialClosed -= onClosed;
                DependencyService.Get<ICloseApplication>().Close();
            };
            CrossMTAdmob.Current.OnInterstitialClosed += onClosed;
        }
    }
}
