// The phone stand-in: starts the radio API stand-in and the real App on a headless Xamarin.Forms,
// does a renderer's part (shows pages, answers alerts) and takes the user's touches. Used by the
// start (Program.cs) and by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using MarcTron.Plugin;
using MediaManager;
using Plugin.FirebasePushNotification;
using RadioApi;
using RaldeTro;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class PhoneHost : IDisposable
    {
        public static PhoneHost Current { get; private set; }

        public MainLoop Loop { get; }
        public RadioApiServer Api { get; }
        public App App { get; }
        public bool Closed { get; private set; }
        public Screen Screen { get; } = new Screen();

        PhoneHost(string dataFile)
        {
            if (Current != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(Current, Page.AlertSignalName);
            Current = this;
            Loop = new MainLoop();
            Device.PlatformServices = new PlatformServices(Loop);
            Device.Info = new DeviceInfoStandIn();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IMessage, Toast>();
            DependencyService.Register<ICloseApplication, CloseApplication>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine("[alerta] " + alert.Title + ": " + alert.Message + " [" + alert.Cancel + "]");
                alert.SetResult(false);
            });
            // The app starts in a new process: its plug-ins start afresh.
            CrossMediaManager.Current = new MediaManagerImplementation();
            CrossMTAdmob.Current = new MTAdmobImplementation();
            CrossFirebasePushNotification.Current = new FirebasePushNotificationManager();
            Xamarin.Essentials.Platform.Init(typeof(App).Assembly);

            Api = new RadioApiServer(dataFile ?? Path.Combine(AppContext.BaseDirectory, "radio-data.json"));
            App._apiUrl = Api.BaseUrl;
            App = new App();
            Show();
        }

        /// <summary>Starts the app as a phone does, and shows its first page.</summary>
        public static PhoneHost Start(string dataFile = null) => new PhoneHost(dataFile);

        public Page CurrentPage => App.MainPage is Shell shell ? shell.CurrentPage : App.MainPage;

        /// <summary>What a renderer does: the current page is created, shown and made live.</summary>
        void Show()
        {
            if (App.MainPage is Shell shell)
                ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
            else if (!App.MainPage.IsPlatformEnabled)
                App.MainPage.SendAppearing();
            CurrentPage.IsPlatformEnabled = true;
            Loop.RunUntilIdle();
        }

        void Act(Action action)
        {
            action();
            Loop.RunUntilIdle();
            Show();
        }

        public string Render() => Screen.Render(CurrentPage);

        public string RenderFlyout() => Screen.RenderFlyout((Shell)App.MainPage);

        /// <summary>Taps the element whose text (or name, for a switch) is given.</summary>
        public void Tap(string text) => Act(Screen.Find(CurrentPage, text));

        public void Pick(string item) => Act(Screen.Pick(CurrentPage, item));

        public void OpenFlyoutItem(string title) => Act(Screen.FlyoutItem((Shell)App.MainPage, title));

        public void Back() => Act(() =>
        {
            if (CurrentPage.Navigation.NavigationStack.Count > 1)
                CurrentPage.Navigation.PopAsync();
        });

        public void Advance(TimeSpan time) => Act(() => Loop.Advance(time));

        /// <summary>The user taps a push notification that carries an article's link.</summary>
        public void OpenNotification(string url) =>
            Act(() => CrossFirebasePushNotification.Current.NotificationOpened(new Dictionary<string, object> { ["url"] = url }));

        public void Dispose() => Api.Dispose();

        class Toast : IMessage
        {
            public void LongAlert(string message) => Console.WriteLine("[toast] " + message);
        }

        class CloseApplication : ICloseApplication
        {
            public void Close()
            {
                Console.WriteLine("[app cerrada]");
                Current.Closed = true;
            }
        }
    }
}
