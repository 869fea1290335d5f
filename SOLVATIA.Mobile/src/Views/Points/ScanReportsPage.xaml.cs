/*
 * Code-behind for a compiled XAML page that builds its markup and hides the navigation back
 * button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanReportsPage : ContentPage
    {
        public ScanReportsPage()
        {
            InitializeComponent();
            // This only takes effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
