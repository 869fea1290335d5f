/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PloomStatisticPage
    {
        public PloomStatisticPage()
        {
            // Loads the page's XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
