/*
 * Code-behind for a full-screen page whose layout lives in compiled XAML; it only loads that
 * markup.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FullPagePopup : ContentPage
    {
        public FullPagePopup()
        {
            // Creates the XAML-declared elements; named elements are null until this call runs.
            InitializeComponent();
        }
    }
}
