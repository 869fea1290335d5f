/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.News
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HoroscopePage : Xamarin.Forms.ContentPage
    {
        public HoroscopePage()
        {
            // Builds the controls declared in XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
