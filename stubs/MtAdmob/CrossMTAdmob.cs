// Stand-in for the AdMob plugin (MarcTron.Admob): no ad network here. An interstitial "loads" at
// once and "closes" as soon as it is shown; its events come later on the main thread, as a real
// ad's do, never inside the call.
using System;
using Xamarin.Forms;

namespace MarcTron.Plugin
{
    public static class CrossMTAdmob
    {
        public static MTAdmobImplementation Current { get; set; } = new MTAdmobImplementation();
    }

    public class MTAdmobImplementation
    {
        bool _interstitialLoaded;

        public event EventHandler OnInterstitialLoaded;
        public event EventHandler OnInterstitialClosed;

        public void LoadInterstitial(string adUnit)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _interstitialLoaded = true;
                OnInterstitialLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsInterstitialLoaded() => _interstitialLoaded;

        public void ShowInterstitial()
        {
            if (!_interstitialLoaded)
                return;
            _interstitialLoaded = false;
            Console.WriteLine("[anuncio] intersticial mostrado y cerrado");
            Device.BeginInvokeOnMainThread(() => OnInterstitialClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}

namespace MarcTron.Plugin.Controls
{
    /// <summary>A banner's place on the page; no ad is drawn here.</summary>
    public class MTAdView : View
    {
        public static readonly BindableProperty AdsIdProperty =
            BindableProperty.Create(nameof(AdsId), typeof(string), typeof(MTAdView), null);

        public string AdsId
        {
            get { return (string)GetValue(AdsIdProperty); }
            set { SetValue(AdsIdProperty, value); }
        }
    }
}
