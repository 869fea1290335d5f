// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.Behaviors.SetFocusOnEntryCompletedBehavior):
// the attached NextElement property that moves the focus when an entry completes.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>When the entry raises Completed, <c>NextElement</c> gets the focus.</summary>
    public static class SetFocusOnEntryCompletedBehavior
    {
        public static readonly BindableProperty NextElementProperty =
            BindableProperty.CreateAttached("NextElement", typeof(VisualElement), typeof(SetFocusOnEntryCompletedBehavior), null,
                propertyChanged: OnNextElementChanged);

        public static VisualElement GetNextElement(BindableObject bindable) => (VisualElement)bindable.GetValue(NextElementProperty);

        public static void SetNextElement(BindableObject bindable, VisualElement value) => bindable.SetValue(NextElementProperty, value);

        static void OnNextElementChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Entry entry))
            {
                return;
            }
            entry.Completed -= OnCompleted;
            if (newValue != null)
            {
                entry.Completed += OnCompleted;
            }
        }

        static void OnCompleted(object sender, EventArgs e)
        {
            if (sender is BindableObject bindable)
            {
                GetNextElement(bindable)?.Focus();
            }
        }
    }
}
