/*
 * Binds a view event, chosen by name, to a command: on attach it finds the event by reflection,
 * builds a delegate of that event's handler type over OnEvent and subscribes it, and on detach it
 * unsubscribes that same delegate. EventName is read only at attach time, so it must be set before
 * then.
 */
using System.Reflection;
using System.Windows.Input;
using EvvoVan.Behaviors.Base;

namespace EvvoVan.Behaviors
{
    /// <summary>
    /// Runs Command when the attached view raises the event named by EventName, passing the
    /// event's arguments as the command parameter.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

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

        private EventInfo eventInfo;
        private Delegate handler;

        protected override void OnAttachedTo(View visualElement)
        {
            base.OnAttachedTo(visualElement);

            // A name the view's type has no event for throws here, so the attach fails.
            eventInfo = visualElement.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: no existe el evento '{EventName}'");

            MethodInfo metodo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // OnEvent's (object, object) parameters let it bind to handler types such as
            // EventHandler<TextChangedEventArgs>, through delegate parameter contravariance.
            handler = metodo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(visualElement, handler);
        }

        protected override void OnDetachingFrom(View view)
        {
            // Removal needs the same delegate instance that was added, hence the field.
            if (eventInfo != null && handler != null)
                eventInfo.RemoveEventHandler(view, handler);

            eventInfo = null;
            handler = null;

            base.OnDetachingFrom(view);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}
