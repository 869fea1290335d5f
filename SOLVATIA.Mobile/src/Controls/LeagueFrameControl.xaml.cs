/*
 * A Xamarin.Forms StackLayout whose markup is compiled at build time, exposing five bindable
 * values (a star count, a league description, a LigaType league, a flag for showing stars, and a
 * command) that a page can bind to. Each CLR property only reads or writes its BindableProperty,
 * so the values live in the bindable property store rather than in fields.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeagueFrameControl : StackLayout
    {
        /// <summary>
        /// No default value is given, so Stars starts at 0. TwoWay means a binding with no explicit
        /// mode also pushes changes made here back to the source, and with no propertyChanged
        /// callback, nothing in this class reacts when the value changes.
        /// </summary>
        public static readonly BindableProperty StarsProperty =
            BindableProperty.Create(nameof(Stars),
                                    typeof(int),
                                    typeof(LeagueFrameControl),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: null);

        public static readonly BindableProperty LeagueDescriptionProperty =
            BindableProperty.Create(nameof(LeagueDescription),
                                    typeof(string),
                                    typeof(LeagueFrameControl),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: null);

        /// <summary>
        /// Starts as null until a binding or caller sets a command, so anything invoking it has to
        /// allow for null.
        /// </summary>
        public static readonly BindableProperty OpenStarsPageCommandProperty =
            BindableProperty.Create(nameof(OpenStarsPageCommand),
                                    typeof(ICommand),
                                    typeof(LeagueFrameControl),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: null);

        /// <summary>
        /// Being an enum, CurrentLeague starts at the default LigaType value (the member equal to
        /// zero) until it is set.
        /// </summary>
        public static readonly BindableProperty CurrentLeagueProperty =
            BindableProperty.Create(nameof(CurrentLeague),
                                    typeof(Common.Enums.LigaType),
                                    typeof(LeagueFrameControl),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: null);

        /// <summary>
        /// ShowStars starts as false, so stars are off until a binding or caller sets it.
        /// </summary>
        public static readonly BindableProperty ShowStarsProperty =
            BindableProperty.Create(nameof(ShowStars),
                                    typeof(bool),
                                    typeof(LeagueFrameControl),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: null);

        /// <summary>
        /// Getters cast the stored object back to the declared type, which matches because each
        /// property was created with that type.
        /// </summary>
        public int Stars
        {
            get => (int)GetValue(StarsProperty);
            set => SetValue(StarsProperty, value);
        }

        public ICommand OpenStarsPageCommand
        {
            get
            {
                return (ICommand)GetValue(OpenStarsPageCommandProperty);
            }
            set
            {
                SetValue(OpenStarsPageCommandProperty, value);
            }
        }

        public Common.Enums.LigaType CurrentLeague
        {
            get => (Common.Enums.LigaType)GetValue(CurrentLeagueProperty);
            set => SetValue(CurrentLeagueProperty, value);
        }

        public string LeagueDescription
        {
            get => (string)GetValue(LeagueDescriptionProperty);
            set => SetValue(LeagueDescriptionProperty, value);
        }

        public bool ShowStars
        {
            get => (bool)GetValue(ShowStarsProperty);
            set => SetValue(ShowStarsProperty, value);
        }

        /// <summary>
        /// InitializeComponent loads the compiled markup. It must run before the control's
        /// markup-defined children exist.
        /// </summary>
        public LeagueFrameControl()
        {
            InitializeComponent();
        }
    }
}
