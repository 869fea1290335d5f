/*
 * Xamarin.Forms page code-behind that does nothing beyond loading its compiled XAML layout.
 */
using SOLVATIA.Mobile.Models.Tables;
using SOLVATIA.Mobile.ViewModels.PeriodicTasks;
using Prism.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OOSCheckRulePage : ContentPage
    {
        public OOSCheckRulePage()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
