// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.Behaviors.MaskedBehavior):
// formats an input view's text against a mask while the user types.
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Each <see cref="UnMaskedCharacter"/> in <see cref="Mask"/> takes one typed character; the
    /// other mask characters are literals, inserted where they stand. Text longer than the mask is
    /// cut.
    /// </summary>
    public class MaskedBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedBehavior), null,
                propertyChanged: (b, o, n) => ((MaskedBehavior)b).ApplyMask());

        public static readonly BindableProperty UnMaskedCharacterProperty =
            BindableProperty.Create(nameof(UnMaskedCharacter), typeof(char), typeof(MaskedBehavior), 'X',
                propertyChanged: (b, o, n) => ((MaskedBehavior)b).ApplyMask());

        InputView view;

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public char UnMaskedCharacter
        {
            get => (char)GetValue(UnMaskedCharacterProperty);
            set => SetValue(UnMaskedCharacterProperty, value);
        }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            bindable.TextChanged += OnTextChanged;
            ApplyMask();
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e) => ApplyMask();

        void ApplyMask()
        {
            if (view == null || string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(view.Text))
            {
                return;
            }
            var formatted = Format(view.Text);
            if (formatted != view.Text)
            {
                view.Text = formatted;
            }
        }

        /// <summary>Drops the literals from <paramref name="text"/>, then lays the rest into the mask.</summary>
        string Format(string text)
        {
            var mask = Mask;
            var literals = new HashSet<char>();
            foreach (var c in mask)
            {
                if (c != UnMaskedCharacter)
                {
                    literals.Add(c);
                }
            }

            var result = new StringBuilder();
            var position = 0;
            foreach (var c in text)
            {
                if (literals.Contains(c))
                {
                    continue;
                }
                while (position < mask.Length && mask[position] != UnMaskedCharacter)
                {
                    result.Append(mask[position++]);
                }
                if (position >= mask.Length)
                {
                    break;
                }
                result.Append(c);
                position++;
            }
            return result.ToString();
        }
    }
}
