using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.Points
{
    public partial class ReceivedPointsPage : ContentPage
    {
        private DataTemplate CreateMonthHeaderTemplate()
        {
            // The factory runs once per header, so each group gets its own label. Resources are
            // looked up again each time.
            return new DataTemplate(() =>
            {
                var label = new Label
                {
                    Padding = new Thickness(10, 5),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20,
                    TextColor = (Color)FindStaticResource("BlackColor")
                };

                label.SetBinding(
                    Label.TextProperty,
                    new Binding(
                        "CreatedAt",
                        converter: (IValueConverter)FindStaticResource("PointsHistoryDateTimeConverter"),
                        converterParameter: "MMMM"));

                return label;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, so a page-level key hides an application-level
        /// one with the same name. If neither has the key, the application dictionary indexer
        /// throws.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
