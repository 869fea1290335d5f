/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PloomPhonePage : ContentPage
    {
        public PloomPhonePage()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
