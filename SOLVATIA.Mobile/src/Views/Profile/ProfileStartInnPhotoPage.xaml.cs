/*
 * Xamarin.Forms page code-behind whose constructor builds the XAML-defined layout.
 */
namespace SOLVATIA.Mobile.Views.Profile
{
    public partial class ProfileStartInnPhotoPage : Xamarin.Forms.ContentPage
    {
        public ProfileStartInnPhotoPage()
        {
            InitializeComponent();
        }
    }
}
