/*
 * Header view whose image shows the shared App._logo, assigned once when the view is constructed.
 */
using RaldeTro.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderView : ContentView
    {
        public HeaderView()
        {
            InitializeComponent();

            

            // Runs after InitializeComponent, which creates headerImage.
            headerImage.Source = App._logo;
        }

    }
}
