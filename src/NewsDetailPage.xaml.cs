/*
 * Shows a news article: once the XAML has built the page, its web view is pointed at the link
 * given to the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RaldeTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsDetailPage : ContentPage
    {
        public NewsDetailPage(string link)
        {
            InitializeComponent();
            newsWebView.Source = link;
        }
    }
}
