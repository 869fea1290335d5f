// Stands in for Prism.Forms: Prism.Behaviors.EventToCommandBehavior.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named EventName. The parameter is
    /// CommandParameter, or the event's args when that is null. The behavior takes the view's
    /// BindingContext so its bindings resolve against it.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private VisualElement _associatedObject;
        private EventInfo _eventInfo;
        private Delegate _handler;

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
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            Subscribe();
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Unsubscribe();
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            behavior.Unsubscribe();
            behavior.Subscribe();
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject?.BindingContext;
        }

        private void Subscribe()
        {
            if (_associatedObject == null || string.IsNullOrEmpty(EventName))
            {
                return;
            }

            _eventInfo = _associatedObject.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no event '{EventName}' on {_associatedObject.GetType().Name}");
            var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));
            _handler = method.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(_associatedObject, _handler);
        }

        private void Unsubscribe()
        {
            if (_eventInfo != null && _handler != null && _associatedObject != null)
            {
                _eventInfo.RemoveEventHandler(_associatedObject, _handler);
            }

            _eventInfo = null;
            _handler = null;
        }

        /// <summary>
        /// Prism's EventArgsParameterPath and EventArgsConverter, which can turn the event args
        /// into the parameter, have no counterpart in this stub.
        /// </summary>
        private void OnEventRaised(object sender, EventArgs e)
        {
            var command = Command;
            var parameter = CommandParameter ?? e;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
