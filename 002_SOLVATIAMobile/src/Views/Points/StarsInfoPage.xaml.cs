using Xamarin.Forms;

namespace SOLVATIA.Mobile.Views.Points
{
    public partial class StarsInfoPage : ContentPage
    {
        public StarsInfoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one star entry: an outer two-row grid holding the entry content above a one-pixel
        /// divider. The factory runs once per displayed item, so resources are looked up again for
        /// each entry.
        /// </summary>
        private DataTemplate CreateStarItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The second row is fixed at 1 unit to match the divider's HeightRequest; with
                // RowSpacing of 5 the divider sits 5 units below the content.
                var container = new Grid
                {
                    RowSpacing = 5d,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = new GridLength(1d) }
                    }
                };

                var content = new Grid
                {
                    Padding = new Thickness(10d, 5d, 5d, 0d),
                    ColumnSpacing = 5d,
                    RowSpacing = 5d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var starImage = new Image
                {
                    HeightRequest = 40d,
                    WidthRequest = 40d,
                    Source = ImageSource.FromFile("star.png")
                };
                // Spanning both rows keeps the 40x40 icon beside both the name and the time
                // instead of stretching the first row.
                Grid.SetRowSpan(starImage, 2);
                content.Children.Add(starImage);

                var nameLabel = new Label
                {
                    FontSize = 16d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = (Color)FindResource("BlackColor")
                };
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                content.Children.Add(nameLabel);

                // Only this span is bound, so the "+" prefix stays constant and the bound Amount
                // follows it, e.g. Amount 25 shows "+25".
                var amountSpan = new Span();
                amountSpan.SetBinding(Span.TextProperty, "Amount");
                var amountText = new FormattedString();
                amountText.Spans.Add(new Span { Text = "+" });
                amountText.Spans.Add(amountSpan);

                var amountLabel = new Label
                {
                    Margin = new Thickness(0d, 0d, 20d, 0d),
                    FontSize = 16d,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    TextColor = (Color)FindResource("BlackColor"),
                    TextDecorations = TextDecorations.None,
                    VerticalOptions = LayoutOptions.Center,
                    FormattedText = amountText
                };
                // Spans both rows and is centred vertically so the amount lines up with the middle
                // of the icon.
                Grid.SetRowSpan(amountLabel, 2);
                Grid.SetColumn(amountLabel, 2);
                content.Children.Add(amountLabel);

                var timeLabel = new Label
                {
                    FontSize = 14d,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    TextColor = (Color)FindResource("LightGrayColor")
                };
                Grid.SetRow(timeLabel, 1);
                Grid.SetColumn(timeLabel, 1);
                // The converter receives "HH:mm" as its parameter, so only hours and minutes of
                // CreatedAt are shown, e.g. 14:05.
                timeLabel.SetBinding(Label.TextProperty, new Binding("CreatedAt",
                    converter: (IValueConverter)FindResource("LocalDateTimeConverter"),
                    converterParameter: "HH:mm"));
                content.Children.Add(timeLabel);

                container.Children.Add(content);

                var divider = new BoxView
                {
                    Margin = new Thickness(10d, 0d, 20d, 0d),
                    BackgroundColor = (Color)FindResource("GrayColor"),
                    HeightRequest = 1d
                };
                Grid.SetRow(divider, 1);
                container.Children.Add(divider);

                return container;
            });
        }

        /// <summary>
        /// Looks up a resource on this page first, then falls back to the application resources.
        /// The fallback indexer throws KeyNotFoundException if neither dictionary holds the key, so
        /// every key used here must exist somewhere.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}
