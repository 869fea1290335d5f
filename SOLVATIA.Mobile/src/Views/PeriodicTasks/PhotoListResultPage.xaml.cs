/*
 * A Xamarin.Forms page whose layout comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.PeriodicTasks {
    public partial class PhotoListResultPage : ContentPage {
        public PhotoListResultPage() {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
