// Stand-in for Xamarin.CommunityToolkit (Xamarin.CommunityToolkit.Behaviors.EventToCommandBehavior):
// runs a command when the attached view raises the named event.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Subscribes to the event named by <see cref="EventName"/> and executes <see cref="Command"/>
    /// with <see cref="CommandParameter"/> when it fires. The behaviour's BindingContext follows
    /// the attached view, so bindings on it resolve against the view's view model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null,
                propertyChanged: (b, o, n) => ((EventToCommandBehavior)b).Subscribe());

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

        static readonly MethodInfo HandlerMethod =
            typeof(EventToCommandBehavior).GetMethod(nameof(OnTriggerHandled), BindingFlags.Instance | BindingFlags.NonPublic);

        VisualElement view;
        EventInfo eventInfo;
        Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            BindingContext = null;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e) => BindingContext = view?.BindingContext;

        void Subscribe()
        {
            Unsubscribe();
            if (view == null || string.IsNullOrWhiteSpace(EventName))
            {
                return;
            }
            eventInfo = view.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event '{EventName}' on {view.GetType().Name}.");
            handler = HandlerMethod.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(view, handler);
        }

        void Unsubscribe()
        {
            if (eventInfo != null && handler != null && view != null)
            {
                eventInfo.RemoveEventHandler(view, handler);
            }
            eventInfo = null;
            handler = null;
        }

        void OnTriggerHandled(object sender, object eventArgs)
        {
            var command = Command;
            // The event arguments are dropped and the command always gets CommandParameter. This
            // stub has no EventArgsConverter, which Xamarin.CommunityToolkit offers for turning
            // event arguments into the parameter.
            var parameter = CommandParameter;
            if (command?.CanExecute(parameter) == true)
            {
                command.Execute(parameter);
            }
        }
    }
}
