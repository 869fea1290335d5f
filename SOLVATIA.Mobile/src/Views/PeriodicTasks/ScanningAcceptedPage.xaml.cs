/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads the layout declared in its
 * XAML.
 */
using SOLVATIA.Mobile.ViewModels.PeriodicTasks;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    public partial class ScanningAcceptedPage
    {
        public ScanningAcceptedPage()
        {
            InitializeComponent();
        }
    }
}
