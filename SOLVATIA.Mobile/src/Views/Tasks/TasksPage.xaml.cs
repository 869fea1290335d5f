/*
 * Builds the page from its XAML layout, then hides the navigation bar's back button.
 */
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.Tasks
{
    public partial class TasksPage : ContentPage
    {
         
        public TasksPage()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
