using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Entry drawn with an underline. The line takes FocusedLineColor while the entry has focus and
    /// LineColor otherwise; a platform renderer draws it.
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
