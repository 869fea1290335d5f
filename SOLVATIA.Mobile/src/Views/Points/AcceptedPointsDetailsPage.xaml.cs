/*
 * Fills the page title and two count labels from an AcceptedPointsDetailsViewModel's TaskReport,
 * choosing between scan-count text and points text by the view model's PrevPage value.
 * OnBindedPropertyChanged does all the work and changes nothing unless the binding context is that
 * view model with a report and a non-empty PrevPage.
 */
using System;
using SOLVATIA.Mobile.ViewModels.Points;
using SOLVATIA.Mobile.Localization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AcceptedPointsDetailsPage : ContentPage
    {
        public AcceptedPointsDetailsPage()
        {
            // Creates the XAML-named labels the handler writes to, so it must run before the
            // handler.
            InitializeComponent();
        }
        /// <summary>
        /// Rewrites the title, both label texts and the abbreviation label's visibility on every
        /// call, so repeated calls are harmless.
        /// </summary>
        protected void OnBindedPropertyChanged(object sender, EventArgs e)
        {
            if (BindingContext != null)
            {
                var viewModel = BindingContext as AcceptedPointsDetailsViewModel;

                if (viewModel != null &&
                    viewModel.TaskReport != null &&
                    !string.IsNullOrEmpty(viewModel.PrevPage))
                {
                    // Exact, case-sensitive match; any other non-empty PrevPage gets the points
                    // layout.
                    if (viewModel.PrevPage == "ScanReportSummaryPage")
                    {
                        Title = Translation.ScanInformationTitle;
                        acceptedCountLabel.Text = string.Format("{0}: {1}", Translation.AcceptedTitle, viewModel.TaskReport.AcceptedCount);
                        // The total is accepted plus declined, e.g. 7 and 3 show 10.
                        allCountLabel.Text = string.Format("{0}: {1}", Translation.TotalScansTitle, viewModel.TaskReport.AcceptedCount + viewModel.TaskReport.DeclinedCount);
                        posAbbreviatedLabel.IsVisible = false;
                    }
                    else
                    {
                        Title = Translation.PointsInfoTitle;

                        acceptedCountLabel.Text = string.Format("{0} {1}", Translation.PointsCountTitle, viewModel.TaskReport.PointsAmount);
                        allCountLabel.Text = string.Format("{0}: {1}", Translation.TotalPointsTitle, viewModel.TaskReport.PointsAmount);
                        posAbbreviatedLabel.IsVisible = true;
                    }
                }
            }
        }
    }
}
