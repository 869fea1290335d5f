/*
 * Code-behind for a XAML page compiled at build time; its constructor only loads the declared
 * markup.
 */
using SOLVATIA.Mobile.ViewModels.Points;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanReportSummaryPage : ContentPage
    {
        public ScanReportSummaryPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();        
        }
    }
}
