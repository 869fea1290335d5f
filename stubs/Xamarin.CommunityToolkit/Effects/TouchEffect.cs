// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.Effects.TouchEffect): the
// attached touch properties. There is no native touch here: the phone host delivers a tap by
// reading GetCommand/GetCommandParameter and executing the command, next to (not instead of) the
// view's own gesture recognizers.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>Attached properties that make any view tappable with a command.</summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty NormalBackgroundColorProperty =
            BindableProperty.CreateAttached("NormalBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default,
                propertyChanged: OnNormalBackgroundColorChanged);

        public static readonly BindableProperty PressedBackgroundColorProperty =
            BindableProperty.CreateAttached("PressedBackgroundColor", typeof(Color), typeof(TouchEffect), Color.Default);

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);

        public static void SetCommand(BindableObject bindable, ICommand value) => bindable.SetValue(CommandProperty, value);

        public static object GetCommandParameter(BindableObject bindable) => bindable.GetValue(CommandParameterProperty);

        public static void SetCommandParameter(BindableObject bindable, object value) => bindable.SetValue(CommandParameterProperty, value);

        public static Color GetNormalBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(NormalBackgroundColorProperty);

        public static void SetNormalBackgroundColor(BindableObject bindable, Color value) => bindable.SetValue(NormalBackgroundColorProperty, value);

        public static Color GetPressedBackgroundColor(BindableObject bindable) => (Color)bindable.GetValue(PressedBackgroundColorProperty);

        public static void SetPressedBackgroundColor(BindableObject bindable, Color value) => bindable.SetValue(PressedBackgroundColorProperty, value);

        /// <summary>The normal colour is the view's background while it is not pressed.</summary>
        static void OnNormalBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is VisualElement element && newValue is Color color && color != Color.Default)
            {
                element.BackgroundColor = color;
            }
        }
    }
}
