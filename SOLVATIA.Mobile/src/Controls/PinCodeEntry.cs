/*
 * An Entry subclass that compares what the user types against a bound expected PIN and reports the
 * result through two bindable commands. Every text change passes through OnPropertyChanged, which
 * does nothing until the text length equals PinLength exactly. The two circle colors are only
 * declared and stored here, and nothing shown reads them.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    public class PinCodeEntry : Entry
    {
        public static readonly BindableProperty CircleColorProperty = BindableProperty.Create(
            "CircleColor",
            typeof(Color),
            typeof(ColoredEntry),
            Color.Black);

        public static readonly BindableProperty InnerCircleColorProperty = BindableProperty.Create(
            "InnerCircleColor",
            typeof(Color),
            typeof(ColoredEntry),
            Color.White);

        /// <summary>
        /// Defaults to Constants.PinCodeLength; the check fires only at exactly this length, so
        /// text that is shorter or longer never triggers either command.
        /// </summary>
        public static readonly BindableProperty PinLengthProperty = BindableProperty.Create(
            "PinLength",
            typeof(int),
            typeof(ColoredEntry),
            Constants.PinCodeLength);

        /// <summary>
        /// While this stays null, no comparison runs at all, however many characters are typed.
        /// </summary>
        public static readonly BindableProperty ExpectedPinProperty = BindableProperty.Create(
            "ExpectedPin",
            typeof(string),
            typeof(ColoredEntry),
            null);

        /// <summary>
        /// Runs only after a full-length mismatch, and by then the text has already been cleared.
        /// </summary>
        public static readonly BindableProperty OnEnteredCommandProperty = BindableProperty.Create(
            "OnEnteredCommand",
            typeof(System.Windows.Input.ICommand),
            typeof(ColoredEntry),
            null);

        public static readonly BindableProperty OnEnteredCommandParameterProperty = BindableProperty.Create(
            "OnEnteredCommandParameter",
            typeof(object),
            typeof(ColoredEntry),
            null);

        /// <summary>
        /// Runs on an exact match; the typed text is left in place.
        /// </summary>
        public static readonly BindableProperty OnSuccessCommandProperty = BindableProperty.Create(
            "OnSuccessCommand",
            typeof(System.Windows.Input.ICommand),
            typeof(ColoredEntry),
            null);

        public static readonly BindableProperty OnSuccessCommandParameterProperty = BindableProperty.Create(
            "OnSuccessCommandParameter",
            typeof(object),
            typeof(ColoredEntry),
            null);

        public Color CircleColor
        {
            get => (Color)GetValue(CircleColorProperty);
            set => SetValue(CircleColorProperty, value);
        }

        public Color InnerCircleColor
        {
            get => (Color)GetValue(InnerCircleColorProperty);
            set => SetValue(InnerCircleColorProperty, value);
        }

        public int PinLength
        {
            get => (int)GetValue(PinLengthProperty);
            set => SetValue(PinLengthProperty, value);
        }

        public string ExpectedPin
        {
            get => (string)GetValue(ExpectedPinProperty);
            set => SetValue(ExpectedPinProperty, value);
        }

        public System.Windows.Input.ICommand OnEnteredCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(OnEnteredCommandProperty);
            set => SetValue(OnEnteredCommandProperty, value);
        }

        public object OnEnteredCommandParameter
        {
            get => GetValue(OnEnteredCommandParameterProperty);
            set => SetValue(OnEnteredCommandParameterProperty, value);
        }

        public System.Windows.Input.ICommand OnSuccessCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(OnSuccessCommandProperty);
            set => SetValue(OnSuccessCommandProperty, value);
        }

        public object OnSuccessCommandParameter
        {
            get => GetValue(OnSuccessCommandParameterProperty);
            set => SetValue(OnSuccessCommandParameterProperty, value);
        }

        /// <summary>
        /// Once PinLength characters are typed and an ExpectedPin is set, a match runs
        /// OnSuccessCommand; a miss clears the entry for the next try and runs OnEnteredCommand.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base call comes first so bindings on Text are updated before any command runs.
            base.OnPropertyChanged(propertyName);

            // Example: with PinLength 4, "123" returns here and "1234" goes on. A null Text gives
            // a null length, which never equals an int, so it also returns.
            if (propertyName != TextProperty.PropertyName || ExpectedPin == null || Text?.Length != PinLength)
            {
                return;
            }

            // This is ordinal, case-sensitive string equality.
            if (Text == ExpectedPin)
            {
                OnSuccessCommand?.Execute(OnSuccessCommandParameter);
                return;
            }

            // Clearing raises a Text change that re-enters this method, where length 0 returns
            // early unless PinLength is 0; the command below runs after that nested call finishes.
            Text = string.Empty;
            OnEnteredCommand?.Execute(OnEnteredCommandParameter);
        }
    }
}
