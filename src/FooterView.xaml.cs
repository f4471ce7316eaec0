/*
 * Footer view that shows the app version in its label, set once when the view is constructed.
 */
using RaldeTro.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterView : ContentView
    {
        public FooterView()
        {
            InitializeComponent();


            // Prefixes "V." to the current version, so version 1.2 displays as V.1.2.
            versionAPP.Text = "V." + VersionTracking.CurrentVersion;

        }

    }
}
