using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroNotificationPage
    {
        public IntroNotificationPage()
        {
            // Builds the XAML layout; Prism then autowires the view model as BindingContext.
            InitializeComponent();
        }
    }
}
