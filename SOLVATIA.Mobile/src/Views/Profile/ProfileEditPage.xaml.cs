/*
 * Builds the profile-editing screen in code: Prism autowires the view model as the binding
 * context, and a header row with a back button and title sits above a form grid. Each form field
 * binds two-way to the `Value` of a same-named view-model member. Its `IsValid` drives data
 * triggers that recolour the field's underline and an inverted binding that shows an error icon.
 * The gender labels send their own value to `SetGenderCommand` when tapped. `Translate` and
 * `Resource` supply localized text and application resources throughout.
 */
namespace SOLVATIA.Mobile.Views.Profile
{
    using System;
    using System.Windows.Input;
    using SOLVATIA.Mobile.Controls;
    using SOLVATIA.Mobile.Localization.Extensions;
    using Prism.Mvvm;
    using Prism.Navigation.Xaml;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileEditPage : ContentPage
    {
        public ProfileEditPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole visual tree here rather than from XAML, then assigns it to `Content`
        /// last, so the page shows the finished tree in one step.
        /// </summary>
        private void InitializeComponent()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var headerGrid = new Grid
            {
                Padding = new Thickness(15),
                BackgroundColor = Color.FromRgb(213, 231, 253),
                ColumnSpacing = 30,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var backButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 25,
                Source = "back",
                WidthRequest = 25
            };
            backButton.Command = ((IMarkupExtension<ICommand>)new GoBackExtension())
                .ProvideValue(new ValueTargetProvider(backButton, ImageButton.CommandProperty));
            headerGrid.Children.Add(backButton);

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = Translate("YourDataTitle"),
                TextColor = (Color)Resource("BlackColor")
            };
            Grid.SetColumn(titleLabel, 1);
            headerGrid.Children.Add(titleLabel);

            rootGrid.Children.Add(headerGrid);

            var formGrid = new Grid
            {
                Padding = new Thickness(15),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(formGrid, 1);

            formGrid.Children.Add(CreateNameEntry(0, "LastNameTitle", "LastName"));
            formGrid.Children.Add(CreateErrorImage(0, 3, "LastName"));

            formGrid.Children.Add(CreateNameEntry(1, "FirstNameTitle", "FirstName"));
            formGrid.Children.Add(CreateErrorImage(1, 3, "FirstName"));

            formGrid.Children.Add(CreateNameEntry(2, "MiddleNameTitle", "MiddleName"));
            formGrid.Children.Add(CreateErrorImage(2, 3, "MiddleName"));

            var birthdayPicker = new ColoredDatePicker
            {
                Margin = new Thickness(3, 0),
                Format = "dd.MM.yyyy",
                Placeholder = Translate("BirthDateTitle")
            };
            Grid.SetRow(birthdayPicker, 3);
            Grid.SetColumnSpan(birthdayPicker, 4);
            birthdayPicker.SetBinding(DatePicker.DateProperty, new Binding("Birthday.Value", BindingMode.TwoWay));
            AddValidityTriggers(
                birthdayPicker,
                typeof(ColoredDatePicker),
                "Birthday",
                ColoredDatePicker.LineColorProperty,
                ColoredDatePicker.FocusedLineColorProperty);
            formGrid.Children.Add(birthdayPicker);
            formGrid.Children.Add(CreateErrorImage(3, 3, "Birthday"));

            var sexLabel = new Label
            {
                Text = Translate("SexTitle"),
                TextColor = (Color)Resource("BlackColor")
            };
            Grid.SetRow(sexLabel, 4);
            formGrid.Children.Add(sexLabel);

            formGrid.Children.Add(CreateGenderLabel(0, "MaleTitle", "Male", "Female"));
            formGrid.Children.Add(CreateErrorImage(5, 1, "Gender"));
            formGrid.Children.Add(CreateGenderLine(0));

            formGrid.Children.Add(CreateGenderLabel(2, "FemaleTitle", "Female", "Male"));
            formGrid.Children.Add(CreateErrorImage(5, 3, "Gender"));
            formGrid.Children.Add(CreateGenderLine(2));

            var saveButton = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Resource("PrimaryBtn"),
                Text = Translate("SaveTitle"),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(saveButton, 6);
            Grid.SetColumnSpan(saveButton, 4);
            saveButton.SetBinding(Button.CommandProperty, new Binding("SaveDataCommand"));
            formGrid.Children.Add(saveButton);

            rootGrid.Children.Add(formGrid);

            Content = rootGrid;
        }

        /// <summary>
        /// Creates a full-width text entry for `field` on the given row. It binds `field.Value`
        /// two-way and adds underline colour triggers on `field.IsValid`.
        /// </summary>
        private static ColoredEntry CreateNameEntry(int row, string placeholderKey, string field)
        {
            var entry = new ColoredEntry
            {
                Keyboard = Keyboard.Text,
                Placeholder = Translate(placeholderKey),
                Style = (Style)Resource("LoginColoredEntry")
            };
            Grid.SetRow(entry, row);
            Grid.SetColumnSpan(entry, 4);
            entry.SetBinding(Entry.TextProperty, new Binding(field + ".Value", BindingMode.TwoWay));
            AddValidityTriggers(
                entry,
                typeof(ColoredEntry),
                field,
                ColoredEntry.LineColorProperty,
                ColoredEntry.FocusedLineColorProperty);
            return entry;
        }

        private static Image CreateErrorImage(int row, int column, string field)
        {
            var image = new Image
            {
                BackgroundColor = Color.Transparent,
                Source = "ic_error.png"
            };
            Grid.SetRow(image, row);
            Grid.SetColumn(image, column);
            // `InverseBooleanConverter` makes the icon visible exactly when `IsValid` is false.
            image.SetBinding(
                VisualElement.IsVisibleProperty,
                new Binding(field + ".IsValid", converter: (IValueConverter)Resource("InverseBooleanConverter")));
            return image;
        }

        /// <summary>
        /// A gender option label that turns black when `Gender.Value` equals `gender` and grey when
        /// it equals `otherGender`. Any other value leaves the grey set at creation.
        /// </summary>
        private static Label CreateGenderLabel(int column, string titleKey, string gender, string otherGender)
        {
            var label = new Label
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)Resource("LoginColoredEntry"),
                Text = Translate(titleKey),
                TextColor = Color.Gray
            };
            Grid.SetRow(label, 5);
            Grid.SetColumn(label, column);
            Grid.SetColumnSpan(label, 2);

            var selectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Gender.Value"),
                Value = gender
            };
            selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Resource("BlackColor") });
            label.Triggers.Add(selectedTrigger);

            var otherTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Gender.Value"),
                Value = otherGender
            };
            otherTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Gray });
            label.Triggers.Add(otherTrigger);

            // The tap sends this label's own gender string as the parameter, so one
            // `SetGenderCommand` serves both labels.
            var tapGesture = new TapGestureRecognizer { CommandParameter = gender };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("SetGenderCommand"));
            label.GestureRecognizers.Add(tapGesture);

            return label;
        }

        private static BoxView CreateGenderLine(int column)
        {
            var line = new BoxView
            {
                Margin = new Thickness(2, 0),
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(line, 5);
            Grid.SetColumn(line, column);
            Grid.SetColumnSpan(line, 2);
            // A `BoxView` has no focused colour, so null is passed and only `Color` is switched.
            AddValidityTriggers(line, typeof(BoxView), "Gender", BoxView.ColorProperty, null);
            return line;
        }

        /// <summary>
        /// Adds a pair of data triggers on `field.IsValid`: light grey (green when focused) for
        /// "True" and the error colour for both states for "False". The focused setter is skipped
        /// when `focusedLineColorProperty` is null.
        /// </summary>
        private static void AddValidityTriggers(
            VisualElement element,
            Type targetType,
            string field,
            BindableProperty lineColorProperty,
            BindableProperty focusedLineColorProperty)
        {
            var validTrigger = new DataTrigger(targetType)
            {
                Binding = new Binding(field + ".IsValid"),
                Value = "True"
            };
            validTrigger.Setters.Add(new Setter { Property = lineColorProperty, Value = Resource("LightGrayColor") });
            if (focusedLineColorProperty != null)
            {
                validTrigger.Setters.Add(new Setter { Property = focusedLineColorProperty, Value = Resource("LightGreenColor") });
            }
            element.Triggers.Add(validTrigger);

            var invalidTrigger = new DataTrigger(targetType)
            {
                Binding = new Binding(field + ".IsValid"),
                Value = "False"
            };
            invalidTrigger.Setters.Add(new Setter { Property = lineColorProperty, Value = Resource("ErrorColor") });
            if (focusedLineColorProperty != null)
            {
                invalidTrigger.Setters.Add(new Setter { Property = focusedLineColorProperty, Value = Resource("ErrorColor") });
            }
            element.Triggers.Add(invalidTrigger);
        }

        private static string Translate(string key)
        {
            // Resolves the localization extension directly with no service provider, giving the
            // text for `key`.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static object Resource(string key)
        {
            // Returns null when the application resources have no entry for `key`.
            return Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>
        /// Minimal service provider that answers only `IProvideValueTarget` requests, returning
        /// itself. Every other service type gets null.
        /// </summary>
        private sealed class ValueTargetProvider : IServiceProvider, IProvideValueTarget
        {
            public ValueTargetProvider(object targetObject, object targetProperty)
            {
                TargetObject = targetObject;
                TargetProperty = targetProperty;
            }

            public object TargetObject { get; }

            public object TargetProperty { get; }

            public object GetService(Type serviceType)
            {
                return serviceType == typeof(IProvideValueTarget) ? this : null;
            }
        }
    }
}
