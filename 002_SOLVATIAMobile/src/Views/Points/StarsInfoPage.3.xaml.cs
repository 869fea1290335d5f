using SOLVATIA.Common.Requests.Points.AchievePoints;
using SOLVATIA.Mobile.Controls;
using SOLVATIA.Common.Responses.Points;
using Prism.Navigation;
using Prism.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StarsInfoPage : ContentPage
    {
        internal static DataTemplate CreateStarsItemTemplate()
        {
            // The template calls CreateStarsItemView once per realized item, so each row gets its
            // own view tree and bindings.
            return new DataTemplate(CreateStarsItemView);
        }

        private static object CreateStarsItemView()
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
    }
}
