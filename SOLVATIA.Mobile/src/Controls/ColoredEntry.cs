using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Entry with an underline that takes FocusedLineColor while the entry has focus and LineColor
    /// otherwise. Only a platform renderer draws the line; without one the colours are just held.
    /// </summary>
    public class ColoredEntry : Entry
    {
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
            nameof(LineColor),
            typeof(Color),
            typeof(ColoredEntry),
            Color.Default);

        public static readonly BindableProperty FocusedLineColorProperty = BindableProperty.Create(
            nameof(FocusedLineColor),
            typeof(Color),
            typeof(ColoredEntry),
            Color.Default);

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
    }
}
