/*
 * Code-behind that builds the page's XAML layout, then sets text on its two icon elements.
 */
using SOLVATIA.Mobile.ViewModels.PeriodicTasks;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    public partial class ScanningRulePage : ContentPage
    {
        public ScanningRulePage()
        {
            InitializeComponent();

            // Assigned after InitializeComponent, which creates these elements.
            QrIcon.Text = "\uDB81\uDC32";
            BarcodeIcon.Text = "\uDB80\uDC71";
        }
    }
}
