/*
 * Xamarin.Forms tabbed page whose tabs come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedHomePage : TabbedPage
    {
        /// <summary>
        /// InitializeComponent loads the XAML-declared tabs; without it the page has none.
        /// </summary>
        public TabbedHomePage() => InitializeComponent();
    }
}
