/*
 * Code-behind for a page whose content comes wholly from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.PeriodicTasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoSentPage : ContentPage
    {
        public PhotoSentPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
