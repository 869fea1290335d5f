/*
 * Code-behind for a content page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.News {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage {

        public CalendarPage() {
            // Without this call the controls declared in the XAML are never created.
            this.InitializeComponent();
        }
    }
}
