/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.Profile
{
    public partial class ProfileSelectDocumentPage : ContentPage
    {
        public ProfileSelectDocumentPage()
        {
            InitializeComponent();
        }
    }
}
