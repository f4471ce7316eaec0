/*
 * Builds the contact screen in code each time the page appears: a grid of colored tiles with two
 * columns and three rows, one tile for each contact channel (phone, email, Facebook, Twitter,
 * WhatsApp) whose App value is not an empty string. Each tile is a StackLayout holding an icon
 * label and a caption, plus a TapGestureRecognizer whose Command passes the App value to a
 * Xamarin.Essentials call: the dialer, the email composer or the launcher. The shared row and col
 * counters place tiles in the order the channels are checked, left to right and then down, so a
 * skipped channel leaves no gap. Failures inside a tap handler are caught and shown as a long
 * alert through the IMessage service resolved from DependencyService.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactusPage1 : ContentPage
    {
        /// <summary>
        /// Only loads the XAML; the visible layout is built later in OnAppearing.
        /// </summary>
        public ContactusPage1()
        {
            // Whatever content the XAML sets here is replaced when OnAppearing assigns the grid to
            // Content.
            InitializeComponent();

        }

        /// <summary>
        /// Runs on every appearance, so each visit builds a fresh grid and tile set from the
        /// current App values rather than reusing the previous one.
        /// </summary>
        protected override void OnAppearing()
        {
            // row and col are the next free cell; each placement step below advances them, so the
            // order of the if blocks fixes tile positions.
            var row = 0;
            var col = 0;
            // Equal star weights give three rows of one third each and two columns of one half
            // each. That makes six cells for at most five tiles, and all three rows are declared
            // whether or not tiles fill them.
            var grid = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(3, GridUnitType.Star) }
                },
                ColumnDefinitions = {
                     new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                     new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };

            // The tile is created only when the value differs from the empty string; every channel
            // below uses the same test.
            if (App._telefono != "")
            {
                // The indexer lookup and the cast require a resource under this key holding a
                // Color; otherwise building the page throws before any tile appears.
                var stackTelefono = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["colorTelefono"],
                    Orientation = StackOrientation.Vertical,
                    Children =
                        {
                            new Label
                            {
                                // The escape is a glyph code point, drawn through the FontAwesome
                                // family set below, not readable text.
                                Text = "\uf879",
                                FontSize = 64,
                                FontFamily = "FontAwesome",
                                TextColor = Color.White,
                                Padding = new Thickness(10, 10, 10, 10),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.End
                            },
                            new Label
                            {
                                Text = "Llamar",
                                FontSize = 32,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Start
                            }
                        },
                    GestureRecognizers = {
                        new TapGestureRecognizer {
                            // The lambda is synchronous because PhoneDialer.Open is not awaited;
                            // any exception it throws is caught right here.
                            Command = new Command (()=> {
                                // The catch clauses run from most specific to the general
                                // Exception, which must come last, so the two known cases get
                                // their own messages.
                                try
                                {
                                    PhoneDialer.Open(App._telefono);
                                }
                                catch (ArgumentNullException)
                                {
                                    // Covers a missing phone value passed to the dialer.
                                    DependencyService.Get<IMessage>().LongAlert("Número telefónico no Válido");
                                }
                                catch (FeatureNotSupportedException)
                                {
                                    // Covers devices without a dialer, where the feature check
                                    // fails rather than the number.
                                    DependencyService.Get<IMessage>().LongAlert("No se detectó un marcador telefónico en este dispositivo");
                                }
                                catch (Exception)
                                {
                                    // Any other failure gets a generic alert so the tap never
                                    // escapes the handler.
                                    DependencyService.Get<IMessage>().LongAlert("Error");
                                }
                            })
                        }
                    }
                };

                // Places the tile and then wraps after column 1. With every channel set, the cells
                // fill as phone (0,0), email (1,0), Facebook (0,1), Twitter (1,1), WhatsApp (0,2).
                // If phone is empty, email moves to (0,0) and the rest shift back one cell.
                grid.Children.Add(stackTelefono, col, row); col++; if (col > 1) { col = 0; row++; };
            }
            if (App._email != "")
            {
                // Same tile structure as the phone tile, with its own color key and handler.
                var stackEmail = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["colorEmail"],
                    Orientation = StackOrientation.Vertical,
                    Children =
                        {
                            new Label
                            {
                                Text = "\uf0e0",
                                FontSize = 64,
                                FontFamily = "FontAwesome",
                                TextColor = Color.White,
                                Padding = new Thickness(10, 10, 10, 10),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.End
                            },
                            new Label
                            {
                                Text = "Email",
                                FontSize = 32,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Start
                            }
                        },
                    GestureRecognizers = {
                        new TapGestureRecognizer {
                            // An async lambda in a Command runs as fire-and-forget, so nothing
                            // awaits it from outside; the try must enclose the await so its
                            // exceptions end in an alert and do not go unhandled.
                            Command = new Command (async ()=> {
                                try
                                {
                                    // Using Xamarin.Essentials.
                                    var subject = "Contacto desde APP " + App._titulo_app;
                                    // The body ends with a comma and space, leaving a greeting
                                    // that the user continues in the mail app.
                                    var body = "Hola amigos de "+ App._titulo_app +", ";

                                    // App._email is the only recipient, and the subject carries
                                    // the app title so messages can be told apart.
                                    var emailMessage = new EmailMessage()
                                    {
                                        Subject = subject,
                                        Body = body,
                                        To = new List<string>() { App._email }
                                    };

                                    // Opens the device's email composer prefilled; the user still
                                    // sends the message.
                                    await Xamarin.Essentials.Email.ComposeAsync(emailMessage);
                                }
                                catch (FeatureNotSupportedException)
                                {
                                    // Covers devices with no email client that can compose.
                                    DependencyService.Get<IMessage>().LongAlert("No se detectó una aplicación de correo electrónico en este dispositivo");
                                }
                                catch (Exception)
                                {
                                    // Any other failure from building or opening the message.
                                    DependencyService.Get<IMessage>().LongAlert("Error");
                                }
                        })
                    }
                    }
                };

                grid.Children.Add(stackEmail, col, row); col++; if (col > 1) { col = 0; row++; };
            }
            if (App._facebook != "")
            {
                var stackFacebook = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["colorFacebook"],
                    Orientation = StackOrientation.Vertical,
                    Children =
                        {
                            new Label
                            {
                                // Brand icons use the FontAwesomeBrands family, not FontAwesome,
                                // so this glyph code is looked up in that font.
                                Text = "\uf39e",
                                FontSize = 64,
                                FontFamily = "FontAwesomeBrands",
                                TextColor = Color.White,
                                Padding = new Thickness(10, 10, 10, 10),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.End
                            },
                            new Label
                            {
                                Text = "Facebook",
                                FontSize = 32,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Start
                            }
                        },
                    GestureRecognizers = {
                        new TapGestureRecognizer {
                            // Same fire-and-forget async pattern as the email tile; the try is
                            // what keeps launcher errors inside the handler.
                            Command = new Command (async ()=> {
                                try
                                {
                                    var facebookUser = App._facebook.Replace("https://www.facebook.com/", "");
                                    var url = "https://www.messenger.com/t/" + facebookUser;
                                    await Launcher.OpenAsync(url);
                                }
                                catch (Exception)
                                {
                                    // Launcher errors, for example a URL that cannot be opened,
                                    // end here with a generic alert.
                                    DependencyService.Get<IMessage>().LongAlert("Error");
                                }
                        })
                    }
                    }
                };

                grid.Children.Add(stackFacebook, col, row); col++; if (col > 1) { col = 0; row++; };
            }
            if (App._twitter != "")
            {
                var stackTwitter = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["colorTwitter"],
                    Orientation = StackOrientation.Vertical,
                    Children =
                        {
                            new Label
                            {
                                Text = "\uf099",
                                FontSize = 64,
                                FontFamily = "FontAwesomeBrands",
                                TextColor = Color.White,
                                Padding = new Thickness(10, 10, 10, 10),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.End
                            },
                            new Label
                            {
                                Text = "Twitter",
                                FontSize = 32,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Start
                            }
                        },
                    GestureRecognizers = {
                        new TapGestureRecognizer {
                            // Same pattern as the Facebook tile: strip a profile URL prefix, then
                            // open a derived URL.
                            Command = new Command (async ()=> {
                                try
                                {
                                    var twitterUser = App._twitter.Replace("https://www.twitter.com/", "");
                                    var url = "https://twitter.com/intent/tweet?text=@" + twitterUser + "%20-%20";
                                    await Launcher.OpenAsync(url);
                                }
                                catch (Exception)
                                {
                                    // Any failure opening the intent URL becomes a generic alert.
                                    DependencyService.Get<IMessage>().LongAlert("Error");
                                }
                        })
                    }
                    }
                };

                grid.Children.Add(stackTwitter, col, row); col++; if (col > 1) { col = 0; row++; };
            }
            if (App._whatsapp != "")
            {
                var stackWhatsapp = new StackLayout
                {
                    BackgroundColor = (Color)Application.Current.Resources["colorWhatsapp"],
                    Orientation = StackOrientation.Vertical,
                    Children =
                        {
                            new Label
                            {
                                Text = "\uf232",
                                FontSize = 64,
                                FontFamily = "FontAwesomeBrands",
                                TextColor = Color.White,
                                Padding = new Thickness(10, 10, 10, 10),
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.End
                            },
                            new Label
                            {
                                Text = "Whatsapp",
                                FontSize = 32,
                                TextColor = Color.White,
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Start
                            }
                        },
                    GestureRecognizers = {
                        new TapGestureRecognizer {
                            // Unlike the other tiles, this handler builds a Uri object before
                            // launching, so malformed text fails inside the try instead of inside
                            // the launcher.
                            Command = new Command (async ()=> {
                                // With App._whatsapp set to "123", the query starts
                                // "phone=123&text=Hola%20amigos%20de%20", followed by the app
                                // title.
                                try
                                {
                                    // The greeting text is already percent-encoded, while
                                    // App._whatsapp and App._titulo_app are appended as they are.
                                    // A string that doesn't form a valid URI makes the Uri
                                    // constructor throw, and the catch shows an alert.
                                    await Launcher.OpenAsync(new Uri("https://api.whatsapp.com/send?phone=" + App._whatsapp + "&text=Hola%20amigos%20de%20" + App._titulo_app + "!%20Me%20gustar%C3%ADa%20obtener%20informaci%C3%B3n%20sobre%20..."));
                                }
                                catch (Exception)
                                {
                                    // Both Uri construction errors and launcher errors land in
                                    // this catch.
                                    DependencyService.Get<IMessage>().LongAlert("Error");
                                }
                        })
                    }
                    }
                };

                // WhatsApp is checked last, so with all five channels present it takes cell (0,2),
                // and the cell (1,2) beside it stays empty.
                grid.Children.Add(stackWhatsapp, col, row); col++; if (col > 1) { col = 0; row++; };
            }

            // Replacing Content discards the layout from the previous appearance along with its
            // tiles and tap handlers.
            Content = grid;
        }
    }
}
