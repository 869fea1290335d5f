/*
 * A Xamarin.Forms tabbed page whose tabs are declared in its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedMainPage : Xamarin.Forms.TabbedPage
    {
        public TabbedMainPage()
        {
            // Builds the tabs declared in XAML.
            InitializeComponent();
        }
    }
}
