using System;
using System.ComponentModel;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.ViewModels.Points;

namespace SOLVATIA.Mobile.Views.Points
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceivedPointsPage : ContentPage
    {
        public ReceivedPointsPage()
        {
            InitializeComponent();
            collectionView.GroupHeaderTemplate = CreateDateHeaderTemplate();
            collectionView.ItemTemplate = new DataTemplate(() => CreateReceivedPointItemView());
            monthlyCollectionView.GroupHeaderTemplate = CreateMonthHeaderTemplate();
            monthlyCollectionView.ItemTemplate = new DataTemplate(() => CreateReceivedPointItemView());
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (BindingContext is ReceivedPointsViewModel viewModel)
            {
                viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            lblPoints.Text = string.Empty;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is ReceivedPointsViewModel viewModel)
            {
                viewModel.PropertyChanged += OnViewModelPropertyChanged;
                ShowPoints(viewModel);
            }
        }

        /// <summary>
        /// Points is loaded after the tab turns active, so the label follows its later changes too.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ReceivedPointsViewModel.Points))
            {
                ShowPoints((ReceivedPointsViewModel)sender);
            }
        }

        private void ShowPoints(ReceivedPointsViewModel viewModel)
        {
            lblPoints.Text = viewModel.Points.ToString("N", LocalizationResourceManager.Instance.CurrentCulture);
        }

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

        /// <summary>
        /// Builds one row template: the content grid sits in the auto-height row and a one-pixel
        /// separator fills the fixed second row.
        /// </summary>
        private View CreateReceivedPointItemView()
        {
            var itemGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) }
                },
                RowSpacing = 5
            };
            // The row's BindingContext is the item, so the command is bound through collectionView
            // to reach the page's view model; the tapped item itself goes as the parameter.
            itemGrid.SetBinding(TouchEffect.CommandProperty, new Binding("BindingContext.OpenPointsSummaryPageCommand", source: collectionView));
            itemGrid.SetBinding(TouchEffect.CommandParameterProperty, new Binding("."));
            itemGrid.SetValue(TouchEffect.NormalBackgroundColorProperty, Color.Transparent);
            // Cast fails at runtime if the resource is not a Color; a missing key throws from
            // LookupStaticResource instead.
            itemGrid.SetValue(TouchEffect.PressedBackgroundColorProperty, (Color)LookupStaticResource("PressedBackgroundColor"));

            var contentGrid = new Grid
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

            var pointImage = new Image();
            Grid.SetRowSpan(pointImage, 2);
            // The image spans both rows so the name and time stack beside it in column 1.
            pointImage.SetBinding(Image.SourceProperty, new Binding(".", converter: (IValueConverter)LookupStaticResource("PointImageConverter")));
            contentGrid.Children.Add(pointImage);

            var nameLabel = new Label
            {
                FontSize = 16,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)LookupStaticResource("BlackColor")
            };
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)LookupStaticResource("PointNameConverter")));
            contentGrid.Children.Add(nameLabel);

            var amountLabel = new Label
            {
                Margin = new Thickness(0, 0, 20, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = (Color)LookupStaticResource("BlackColor"),
                TextDecorations = TextDecorations.None,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Spans both rows and centres its text vertically, so the amount lines up with the
            // middle of the two-line text block.
            Grid.SetRowSpan(amountLabel, 2);
            Grid.SetColumn(amountLabel, 2);
            amountLabel.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)LookupStaticResource("PointAmountConverter")));
            // Value "0" is converted to the bound OperationType, so a point that was not credited
            // (OperationType.None) is struck through; other rows keep TextDecorations.None.
            var operationTypeTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("OperationType"),
                Value = "0"
            };
            operationTypeTrigger.Setters.Add(new Setter
            {
                Property = Label.TextDecorationsProperty,
                Value = TextDecorations.Strikethrough
            });
            amountLabel.Triggers.Add(operationTypeTrigger);
            contentGrid.Children.Add(amountLabel);

            var timeLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = (Color)LookupStaticResource("LightGrayColor")
            };
            Grid.SetRow(timeLabel, 1);
            Grid.SetColumn(timeLabel, 1);
            // Only hours and minutes are shown, so rows from different days look alike.
            timeLabel.SetBinding(Label.TextProperty, new Binding("CreatedAt", converter: (IValueConverter)LookupStaticResource("LocalDateTimeConverter"), converterParameter: "HH:mm"));
            contentGrid.Children.Add(timeLabel);

            itemGrid.Children.Add(contentGrid);

            var separator = new BoxView
            {
                Margin = new Thickness(10, 0, 20, 0),
                BackgroundColor = (Color)LookupStaticResource("GrayColor"),
                HeightRequest = 1
            };
            Grid.SetRow(separator, 1);
            itemGrid.Children.Add(separator);

            return itemGrid;
        }

        /// <summary>
        /// Page resources take precedence over application resources with the same key.
        /// </summary>
        private object LookupStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return pageValue;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            // Throwing rather than returning null makes a missing key fail while the row is built,
            // instead of inside a later cast or binding.
            throw new ArgumentException($"Resource '{key}' not found.", nameof(key));
        }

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
    }
}
