using SOLVATIA.Mobile.Localization.Extensions;
using SOLVATIA.Mobile.Localization;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedPointsPage: ContentPage
    {
        public ReceivedPointsPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            lblPoints.Text = string.Empty;
        }

        protected override void OnAppearing()
        {
            lblPoints.Text = ((ReceivedPointsPageViewModel)BindingContext).Points.ToString("N", LocalizationResourceManager.Instance.CurrentCulture);
        }
    }
}
