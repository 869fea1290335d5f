/*
 * Content page whose layout comes entirely from its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Auth
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAgreementPage : ContentPage
    {
        public UserAgreementPage()
        {
            // Creates the XAML-declared content; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
