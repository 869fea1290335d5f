/*
 * Defines a reusable Grid-based control that shows one league level's information through six
 * bindable properties: stars, image source, league name, bonus, the current league, and whether
 * this is the current league. Each CLR property is a thin wrapper that reads and writes through
 * GetValue/SetValue on its static BindableProperty. As a result, bindings, styles and direct
 * assignments all share one value store. The constructor only loads the XAML layout.
 */
using SOLVATIA.Common.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SOLVATIA.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeagueLevelInfoDisplayControl : Grid
    {
        /// <summary>
        /// Registered under the name "Stars", which matches the wrapper property so XAML and
        /// bindings resolve to the same entry; every property below follows this pattern.
        /// </summary>
        public static readonly BindableProperty StarsProperty =
        BindableProperty.Create("Stars", typeof(double), typeof(LeagueLevelInfoDisplayControl), null);


        public static readonly BindableProperty ImageSourceProperty =
        BindableProperty.Create("ImageSource", typeof(string), typeof(LeagueLevelInfoDisplayControl), null);

        public static readonly BindableProperty LeagueNameProperty =
        BindableProperty.Create("LeagueName", typeof(string), typeof(LeagueLevelInfoDisplayControl), null);

        public static readonly BindableProperty BonusProperty =
        BindableProperty.Create("Bonus", typeof(double), typeof(LeagueLevelInfoDisplayControl), null);

        /// <summary>
        /// The wrapper casts the stored object back to LigaType, so only values of that enum should
        /// be assigned.
        /// </summary>
        public static readonly BindableProperty CurrentLeagueProperty =
        BindableProperty.Create("CurrentLeague", typeof(LigaType), typeof(LeagueLevelInfoDisplayControl), null);

        /// <summary>
        /// Kept apart from CurrentLeague; nothing here derives one from the other, so a caller sets
        /// each itself.
        /// </summary>
        public static readonly BindableProperty IsCurrentLeagueProperty =
        BindableProperty.Create("IsCurrentLeague", typeof(bool), typeof(LeagueLevelInfoDisplayControl), null);

        public double Stars
        {
            get { return (double)GetValue(StarsProperty); }
            set { SetValue(StarsProperty, value); }
        }
        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string LeagueName
        {
            get { return (string)GetValue(LeagueNameProperty); }
            set { SetValue(LeagueNameProperty, value); }
        }

        public double Bonus
        {
            get { return (double)GetValue(BonusProperty); }
            set { SetValue(BonusProperty, value); }
        }

        public LigaType CurrentLeague
        {
            get { return (LigaType)GetValue(CurrentLeagueProperty); }
            set { SetValue(CurrentLeagueProperty, value); }
        }

        public bool IsCurrentLeague
        {
            get { return (bool)GetValue(IsCurrentLeagueProperty); }
            set { SetValue(IsCurrentLeagueProperty, value); }
        }

        public LeagueLevelInfoDisplayControl()
        {
            // Builds the child views declared in this partial class's XAML, which the
            // XamlCompilation attribute compiles ahead of time.
            InitializeComponent();
        }
    }
}
