using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Date picker with the underline colours of ColoredEntry and a placeholder text. Only a
    /// platform renderer draws the line and the placeholder; without one they are just held.
    /// </summary>
    public class ColoredDatePicker : DatePicker
    {
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
            nameof(LineColor),
            typeof(Color),
            typeof(ColoredDatePicker),
            Color.Default);

        public static readonly BindableProperty FocusedLineColorProperty = BindableProperty.Create(
            nameof(FocusedLineColor),
            typeof(Color),
            typeof(ColoredDatePicker),
            Color.Default);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            nameof(Placeholder),
            typeof(string),
            typeof(ColoredDatePicker),
            default(string));

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public Color FocusedLineColor
        {
            get => (Color)GetValue(FocusedLineColorProperty);
            set => SetValue(FocusedLineColorProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }
    }
}
