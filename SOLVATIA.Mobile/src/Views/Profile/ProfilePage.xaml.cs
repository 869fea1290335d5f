using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    /// <summary>
    /// Profile tab: the contact's data and verification status, with links to edit the data and
    /// the documents. Prism's AutowireViewModel in the XAML sets the binding context.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();
        }
    }
}
