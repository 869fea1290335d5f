using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarsInfoPage : ContentPage
    {
        public StarsInfoPage()
        {
            InitializeComponent();
            collectionView.GroupHeaderTemplate = CreateDateHeaderTemplate();
            collectionView.ItemTemplate = CreateStarItemTemplate();
            monthlyCollectionView.ItemTemplate = CreateQuarterlyItemTemplate();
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

        internal static DataTemplate CreateQuarterlyItemTemplate()
        {
            // The template calls CreateQuarterlyItemView once per realized item, so each row gets
            // its own view tree and bindings.
            return new DataTemplate(CreateQuarterlyItemView);
        }

        private static object CreateQuarterlyItemView()
        {
            var descriptionLabel = new Label
            {
                Padding = new Thickness(10, 5),
                FontAttributes = FontAttributes.Bold,
                FontSize = 20
            };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.TextColor = GetResourceColor("BlackColor");

            var starImage = new Image
            {
                HeightRequest = 40,
                Source = "star.png",
                WidthRequest = 40
            };
            // The image, operation name and stars count all span both rows of the operation grid,
            // so each is centred across the full row height.
            Grid.SetRowSpan(starImage, 2);

            var operationLabel = new Label
            {
                FontSize = 16
            };
            Grid.SetRowSpan(operationLabel, 2);
            Grid.SetColumn(operationLabel, 1);
            operationLabel.SetBinding(Label.TextProperty, "OperationName");
            operationLabel.TextColor = GetResourceColor("BlackColor");
            operationLabel.VerticalOptions = LayoutOptions.Center;

            // Only this span is bound, so the fixed "+" prefix stays in front of the count, e.g.
            // StarsCount 5 shows "+5".
            var starsSpan = new Span();
            starsSpan.SetBinding(Span.TextProperty, "StarsCount");
            var starsText = new FormattedString();
            starsText.Spans.Add(new Span { Text = "+" });
            starsText.Spans.Add(starsSpan);

            var starsLabel = new Label
            {
                Margin = new Thickness(0, 0, 20, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = GetResourceColor("BlackColor"),
                TextDecorations = TextDecorations.None,
                VerticalOptions = LayoutOptions.Center,
                FormattedText = starsText
            };
            Grid.SetRowSpan(starsLabel, 2);
            Grid.SetColumn(starsLabel, 2);

            var operationGrid = new Grid
            {
                Padding = new Thickness(10, 5, 5, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                ColumnSpacing = 5,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 5
            };
            operationGrid.Children.Add(starImage);
            operationGrid.Children.Add(operationLabel);
            operationGrid.Children.Add(starsLabel);

            var separator = new BoxView
            {
                Margin = new Thickness(10, 0, 20, 0),
                BackgroundColor = GetResourceColor("GrayColor"),
                HeightRequest = 1
            };
            // Row 1 places the divider below the operation grid, which defaults to row 0.
            Grid.SetRow(separator, 1);

            // The second row is fixed at 1 unit to match the divider's HeightRequest, so the thin
            // line does not stretch.
            var itemGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                },
                RowSpacing = 5
            };
            itemGrid.Children.Add(operationGrid);
            itemGrid.Children.Add(separator);

            var itemLayout = new StackLayout();
            itemLayout.Children.Add(descriptionLabel);
            itemLayout.Children.Add(itemGrid);
            return itemLayout;
        }

        /// <summary>
        /// Throws if the key is missing from the application resources or holds a non-Color value;
        /// Application.Current must already be set when a template item is built.
        /// </summary>
        private static Color GetResourceColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }

        private DataTemplate CreateDateHeaderTemplate() {
            return new DataTemplate(() => {
                var label = new Label {
                    Padding = new Thickness(10d, 5d),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20d
                };
                // The header shows CreatedAt formatted by the converter with "d MMMM", so a date
                // such as the fifth of March shows as day then month name, with no year.
                label.SetBinding(Label.TextProperty, new Binding(
                    "CreatedAt",
                    converter: (IValueConverter)this.FindStaticResource("PointsHistoryDateTimeConverter"),
                    converterParameter: "d MMMM"));
                // The colour is read from resources each time the template creates a label; if the
                // resource is not a Color, the cast throws.
                label.TextColor = (Color)this.FindStaticResource("BlackColor");
                return label;
            });
        }

        /// <summary>
        /// Looks the key up in the page's own resources first, then in the application's, so a
        /// page-level entry overrides an app-wide one with the same key.
        /// </summary>
        private object FindStaticResource(string key) {
            object value;
            if (this.Resources != null && this.Resources.TryGetValue(key, out value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            // A missing key throws rather than returning null, so a misspelt resource name fails
            // when the template is built instead of showing a blank or default value.
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}
