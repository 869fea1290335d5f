/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using SOLVATIA.Mobile.Localization.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Pos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditGeolocationPage : ContentPage
    {
        public EditGeolocationPage()
        {
            // Builds the XAML-defined controls; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
