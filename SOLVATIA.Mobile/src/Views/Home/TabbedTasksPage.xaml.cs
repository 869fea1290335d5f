/*
 * Code-behind for a Xamarin.Forms tabbed page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedTasksPage : TabbedPage
    {
        public TabbedTasksPage()
        {
            // Loads the page's XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
