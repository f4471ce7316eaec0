/*
 * Shows a page whose close button shuts the app down through the platform's ICloseApplication
 * implementation, which is looked up in the Xamarin.Forms DependencyService on each click.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternetPage : ContentPage
    {
        public NoInternetPage()
        {
            InitializeComponent();
        }

        private void ButtonCloseAPP_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<RaldeTro.ICloseApplication>().Close();
        }
    }
}
