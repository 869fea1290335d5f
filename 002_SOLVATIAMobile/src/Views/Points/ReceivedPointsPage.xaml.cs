using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedPointsPage
    {
        public ReceivedPointsPage()
        {
            InitializeComponent();
        }
    }
}
