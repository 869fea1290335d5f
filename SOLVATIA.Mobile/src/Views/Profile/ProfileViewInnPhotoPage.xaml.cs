/*
 * Code-behind whose XAML markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileViewInnPhotoPage
    {
        public ProfileViewInnPhotoPage()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
