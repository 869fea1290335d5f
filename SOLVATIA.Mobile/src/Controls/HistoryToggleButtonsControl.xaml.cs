/*
 * The toggle exposes two titles, two commands and the IsShowHistoryView flag as bindable
 * properties for its XAML to bind to. No code here runs either command or reads the flag, so what
 * a tap does depends entirely on those XAML bindings. The constructor only loads the layout.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Switch between the operations history (left, HistoryCommand) and the monthly history
    /// (right, HistoryMonthlyCommand). IsShowHistoryView marks the left side as the current one.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryToggleButtonsControl : Grid
    {
        /// <summary>
        /// Title shown for the left option.
        /// </summary>
        public static readonly BindableProperty LeftTitleTextProperty =
            BindableProperty.Create(nameof(LeftTitleText), typeof(string), typeof(HistoryToggleButtonsControl), null);

        public static readonly BindableProperty RightTitleTextProperty =
            BindableProperty.Create(nameof(RightTitleText), typeof(string), typeof(HistoryToggleButtonsControl), null);

        /// <summary>
        /// The command for the operations-history side; nothing in this class runs it.
        /// </summary>
        public static readonly BindableProperty HistoryCommandProperty =
            BindableProperty.Create(nameof(HistoryCommand), typeof(ICommand), typeof(HistoryToggleButtonsControl), null);

        /// <summary>
        /// The command for the monthly-history side; nothing in this class runs it.
        /// </summary>
        public static readonly BindableProperty HistoryMonthlyCommandProperty =
            BindableProperty.Create(nameof(HistoryMonthlyCommand), typeof(ICommand), typeof(HistoryToggleButtonsControl), null);

        /// <summary>
        /// Defaults to true, so the left side counts as current until a value is bound.
        /// </summary>
        public static readonly BindableProperty IsShowHistoryViewProperty =
            BindableProperty.Create(nameof(IsShowHistoryView), typeof(bool), typeof(HistoryToggleButtonsControl), true);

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

        public ICommand HistoryCommand
        {
            get => (ICommand)GetValue(HistoryCommandProperty);
            set => SetValue(HistoryCommandProperty, value);
        }

        public ICommand HistoryMonthlyCommand
        {
            get => (ICommand)GetValue(HistoryMonthlyCommandProperty);
            set => SetValue(HistoryMonthlyCommandProperty, value);
        }

        public bool IsShowHistoryView
        {
            get => (bool)GetValue(IsShowHistoryViewProperty);
            set => SetValue(IsShowHistoryViewProperty, value);
        }

        public HistoryToggleButtonsControl()
        {
            // Loads the layout whose bindings use these properties.
            InitializeComponent();
        }
    }
}
