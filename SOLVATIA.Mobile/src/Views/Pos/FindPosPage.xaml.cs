/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML, with no logic of its
 * own.
 */
using SOLVATIA.Mobile.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Pos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FindPosPage : ContentPage
    {
        public FindPosPage()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
