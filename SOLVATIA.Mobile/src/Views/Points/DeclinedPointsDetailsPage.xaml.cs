/*
 * Sets the page title from its bound view model, choosing scan-information or points-info text
 * according to the name of the previous page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeclinedPointsDetailsPage : ContentPage
    {
        public DeclinedPointsDetailsPage()
        {
            InitializeComponent();
        }

        protected void OnBindedPropertyChanged(object sender, EventArgs e)
        {
            if (this.BindingContext != null)
            {
                ViewModels.Points.DeclinedPointsDetailsViewModel vm =
                    this.BindingContext as ViewModels.Points.DeclinedPointsDetailsViewModel;
                // The title is left unchanged unless the context is a
                // DeclinedPointsDetailsViewModel with a TaskReport and a non-empty PrevPage.
                if (vm != null && vm.TaskReport != null && !string.IsNullOrEmpty(vm.PrevPage))
                {
                    // The match is exact and case-sensitive, so any other PrevPage value gets the
                    // points-info title.
                    this.Title = vm.PrevPage == "ScanReportSummaryPage"
                        ? Localization.Translation.ScanInformationTitle
                        : Localization.Translation.PointsInfoTitle;
                }
            }
        }
    }
}
