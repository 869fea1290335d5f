/*
 * Shows a task's progress as centred text in a Grid. All five bindable properties share the
 * OnProgressChanged callback, which rebuilds the label's colour and text from the current values.
 * The label therefore stays consistent whichever property changes and in whatever order bindings
 * set them. The constructor adds the label and fills it once from the defaults.
 */
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Controls
{
    /// <summary>
    /// Progress of a planned task. With ShowProgressByText the centre label reads
    /// "ProgressItemsCount/MaxItemsCount", e.g. "3/10"; otherwise it reads Progress (0..1) as a
    /// percentage. The rings themselves are not drawn here.
    /// </summary>
    public class DoubleCircleProcessBar : Grid
    {
        /// <summary>
        /// Recolours only the label text here.
        /// </summary>
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(
            nameof(ProgressColor),
            typeof(Color),
            typeof(DoubleCircleProcessBar),
            Color.Default,
            propertyChanged: OnProgressChanged);

        /// <summary>
        /// Switches between count text and percentage; changing it rebuilds the text at once.
        /// </summary>
        public static readonly BindableProperty ShowProgressByTextProperty = BindableProperty.Create(
            nameof(ShowProgressByText),
            typeof(bool),
            typeof(DoubleCircleProcessBar),
            false,
            propertyChanged: OnProgressChanged);

        /// <summary>
        /// The two counts are not checked against each other; ProgressItemsCount 12 with
        /// MaxItemsCount 10 shows "12/10".
        /// </summary>
        public static readonly BindableProperty MaxItemsCountProperty = BindableProperty.Create(
            nameof(MaxItemsCount),
            typeof(int),
            typeof(DoubleCircleProcessBar),
            0,
            propertyChanged: OnProgressChanged);

        public static readonly BindableProperty ProgressItemsCountProperty = BindableProperty.Create(
            nameof(ProgressItemsCount),
            typeof(int),
            typeof(DoubleCircleProcessBar),
            0,
            propertyChanged: OnProgressChanged);

        /// <summary>
        /// A fraction that is neither clamped nor checked: 1.5 shows "150%".
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            nameof(Progress),
            typeof(float),
            typeof(DoubleCircleProcessBar),
            0f,
            propertyChanged: OnProgressChanged);

        /// <summary>
        /// Assigned in the constructor, before XAML or bindings can set any property, so the change
        /// callback never finds it null.
        /// </summary>
        private readonly Label progressLabel;

        public Color ProgressColor
        {
            get => (Color)GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }

        public bool ShowProgressByText
        {
            get => (bool)GetValue(ShowProgressByTextProperty);
            set => SetValue(ShowProgressByTextProperty, value);
        }

        public int MaxItemsCount
        {
            get => (int)GetValue(MaxItemsCountProperty);
            set => SetValue(MaxItemsCountProperty, value);
        }

        public int ProgressItemsCount
        {
            get => (int)GetValue(ProgressItemsCountProperty);
            set => SetValue(ProgressItemsCountProperty, value);
        }

        public float Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public DoubleCircleProcessBar()
        {
            progressLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The label is the only child added in code.
            Children.Add(progressLabel);
            // With the defaults this shows "0%" in Color.Default.
            UpdateProgressText();
        }

        /// <summary>
        /// BindableProperty.Create takes a static callback, so the instance is recovered by casting
        /// the bindable.
        /// </summary>
        private static void OnProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DoubleCircleProcessBar)bindable).UpdateProgressText();
        }

        private void UpdateProgressText()
        {
            progressLabel.TextColor = ProgressColor;
            // Math.Round rounds half to even. 0.375 gives 37.5 and shows "38%", but 0.125 gives
            // 12.5 and shows "12%".
            progressLabel.Text = ShowProgressByText
                ? $"{ProgressItemsCount}/{MaxItemsCount}"
                : $"{System.Math.Round(Progress * 100)}%";
        }
    }
}
