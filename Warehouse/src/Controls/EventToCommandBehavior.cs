/*
 * Connects a view event, picked by name at run time, to a bindable command. Attaching finds the
 * event on the view's runtime type, wraps the private OnEvent method in a delegate of that event's
 * own handler type, and subscribes it. Detaching removes the same stored delegate. The behavior
 * copies the view's BindingContext and follows its changes, so a Command binding resolves against
 * the view's data.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// Runs Command when the view raises the event named EventName. The command receives the
    /// tapped or selected item for ItemTapped/ItemSelected, otherwise the event arguments. The
    /// behavior shares the view's binding context, so Command can be bound like the view's own
    /// properties.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string),
            typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(EventToCommandBehavior));

        /// <summary>
        /// Found once for the type; CreateDelegate binds it to each instance, and parameter
        /// contravariance lets it fit handler types whose arguments derive from EventArgs.
        /// </summary>
        private static readonly MethodInfo OnEventMethod = typeof(EventToCommandBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        private View _view;
        private EventInfo _event;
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

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            // Copied now because the view may already have its context, and no change event would
            // follow for it.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            // EventName must be set before attaching; a name the view's type lacks throws here.
            _event = bindable.GetType().GetRuntimeEvent(EventName)
                     ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, OnEventMethod);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Null-conditional because _event stays null when the lookup in OnAttachedTo threw.
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _view.BindingContext;
        }

        private void OnEvent(object sender, EventArgs args)
        {
            object parameter = args;
            if (args is ItemTappedEventArgs tapped)
                parameter = tapped.Item;
            else if (args is SelectedItemChangedEventArgs selected)
                parameter = selected.SelectedItem;

            // CanExecute gets the same parameter as Execute, so a command can refuse particular
            // items.
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
