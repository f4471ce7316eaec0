/*
 * Starts the app: it keeps the settings of a single radio in public static fields for other code
 * to read, listens for opened push notifications and keeps the article link they carry for a home
 * page to open later, and chooses the first page from the network state at start. The notification
 * handler is attached before the first page is chosen, so it is in place whether the app starts
 * online or offline.
 */
using System.Collections.Generic;
using Plugin.FirebasePushNotification;
using RaldeTro.Models;
using RaldeTro.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        // Settings of the one radio this build is made for.
        public static string _apiUrl = "https://portal.radio-news.example";
        public static string _radioId = "1";
        public static string _ApiKey = "rdt-7f3c9a12e5b84d06";
        public static string _titulo_app = "RaldeTro";
        public static string _logo = "logo.png";
        public static string _color_primario = "#B3122E";
        public static string _stream = "https://stream.radio-stream.example/raldetro/live";
        public static string _mensaje_compartir = "Escucha RaldeTro en vivo desde tu celular: https://raldetro.example/app";
        public static string _facebook = "https://www.facebook.com/raldetro";
        public static string _twitter = "https://www.twitter.com/raldetro";
        public static string _instagram = "https://www.instagram.com/raldetro";
        public static string _youtube = "https://www.youtube.com/c/raldetro";
        public static string _telefono = "+59322345678";
        public static string _whatsapp = "593987654321";
        public static string _email = "contacto@raldetro.example";
        public static string _admob_banner = "ca-app-pub-3940256099942544/6300978111";
        public static string _admob_intersticial = "ca-app-pub-3940256099942544/1033173712";

        // Set when the user opens a push notification that carries an article; the next home
        // page to appear opens it.
        public static bool forward_to_site = false;
        /// <summary>
        /// Empty until a notification carrying a url key is opened; this class only sets it and the
        /// flag above and never clears either.
        /// </summary>
        public static string forward_site_url = "";

        public static List<Menus> _menus_app = new List<Menus>
        {
            new Menus { Pagina = "HomePage1", Icono = "f015", Label = "Inicio" },
            new Menus { Pagina = "HomePage2", Icono = "f519", Label = "Radio" },
            new Menus { Pagina = "NewsPage", Icono = "f1ea", Label = "Noticias" },
            new Menus { Pagina = "ContactusPage1", Icono = "f0e0", Label = "Contáctenos" },
            new Menus { Pagina = "SettingsPage1", Icono = "f013", Label = "Configuración" },
            new Menus { Pagina = "RecordMessage", Icono = "f130", Label = "Grabar mensaje" }
        };

        public App()
        {
            InitializeComponent();

            // The notification's "url" key carries the article's link.
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                // A notification without a url key changes nothing; with one, the link is stored
                // before the flag is raised, so code that sees the flag set finds the link already
                // in place.
                if (p.Data.TryGetValue("url", out var url))
                {
                    forward_site_url = url.ToString();
                    forward_to_site = true;
                }
            };

            // Network access is checked once, here; with no internet at start the shell and its
            // pages are not built at all, and nothing in this class swaps the page when the
            // connection returns.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                MainPage = new AppShell();
            else
                MainPage = new NoInternetPage();
        }
    }
}
