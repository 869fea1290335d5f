using SOLVATIA.Mobile.Localization.Resources;
using SOLVATIA.Mobile.Models.Loyalty;
using SOLVATIA.Mobile.Models.Shopping;
using SOLVATIA.Mobile.Services;
using SOLVATIA.Mobile.Controls;
using SOLVATIA.Mobile.Views.Orders;
using SOLVATIA.Mobile.Views.Shopping;
using Prism.Mvvm;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using animationMode = Rg.Plugins.Popup.Enums.AnimationMode;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedPointsPage : ContentPage
    {
        private DataTemplate CreateDateHeaderTemplate()
        {
            // The factory runs once per header, so each date heading gets its own Label, and its
            // resource lookups happen at that point rather than when the template is built.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Padding = new Thickness(10, 5),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    TextColor = (Color)FindStaticResource("BlackColor")
                };
                // Binds to the item's CreatedAt; the converter receives "d MMMM" as its parameter
                // for the heading format.
                label.SetBinding(Label.TextProperty, new Binding(
                    "CreatedAt",
                    converter: (IValueConverter)FindStaticResource("PointsHistoryDateTimeConverter"),
                    converterParameter: "d MMMM"));
                return label;
            });
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to the application-wide dictionary when the page has no local entry; the
            // indexer throws KeyNotFoundException if the key is missing there too.
            return Application.Current.Resources[key];
        }
    }
}
