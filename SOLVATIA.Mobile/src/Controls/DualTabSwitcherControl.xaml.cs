/*
 * A XAML-built two-segment header. The two tap handlers funnel into RunClickCommand, but only for
 * the side that is not current, so ClickCommand acts as a parameterless "switch sides" command.
 * The control never changes IsLeftButtonAvailable itself. The bound value must flip after the
 * command runs, or the current side stays where it was.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Two-segment header. The page fixes which side is the current one through
    /// IsLeftButtonAvailable (true: left); tapping the other side runs ClickCommand, tapping the
    /// current side does nothing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DualTabSwitcherControl : Grid
    {
        public static readonly BindableProperty LeftTitleTextProperty =
            BindableProperty.Create(nameof(LeftTitleText), typeof(string), typeof(DualTabSwitcherControl), null);

        public static readonly BindableProperty RightTitleTextProperty =
            BindableProperty.Create(nameof(RightTitleText), typeof(string), typeof(DualTabSwitcherControl), null);

        /// <summary>
        /// Defaults to false, so the right side counts as current until a value is bound.
        /// </summary>
        public static readonly BindableProperty IsLeftButtonAvailableProperty =
            BindableProperty.Create(nameof(IsLeftButtonAvailable), typeof(bool), typeof(DualTabSwitcherControl), false);

        /// <summary>
        /// Run with a null parameter, so the command must decide the target side from its own
        /// state.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(DualTabSwitcherControl), null);

        public string LeftTitleText
        {
            get => (string)GetValue(LeftTitleTextProperty);
            set => SetValue(LeftTitleTextProperty, value);
        }

        public string RightTitleText
        {
            get => (string)GetValue(RightTitleTextProperty);
            set => SetValue(RightTitleTextProperty, value);
        }

        public bool IsLeftButtonAvailable
        {
            get => (bool)GetValue(IsLeftButtonAvailableProperty);
            set => SetValue(IsLeftButtonAvailableProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        public DualTabSwitcherControl()
        {
            // Loads the segment layout declared in XAML.
            InitializeComponent();
        }

        private void OnLeftTapped(object sender, EventArgs e)
        {
            // With IsLeftButtonAvailable false, a tap on the left side runs the command; with
            // true, it is ignored.
            if (!IsLeftButtonAvailable)
            {
                RunClickCommand();
            }
        }

        private void OnRightTapped(object sender, EventArgs e)
        {
            // The mirror of the left handler: a tap on the right side runs the command only while
            // the left side is current.
            if (IsLeftButtonAvailable)
            {
                RunClickCommand();
            }
        }

        /// <summary>
        /// A null command, or one whose CanExecute returns false, turns the tap into a no-op.
        /// </summary>
        private void RunClickCommand()
        {
            if (ClickCommand?.CanExecute(null) == true)
            {
                ClickCommand.Execute(null);
            }
        }
    }
}
