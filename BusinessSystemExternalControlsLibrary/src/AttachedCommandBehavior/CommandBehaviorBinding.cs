using System;
using System.Reflection;
using System.Windows;

namespace BusinessSystemExternalControlsLibrary.AttachedCommandBehavior
{
    /// <summary>
    /// The binding of a command to an element's event that an execution strategy carries out.
    /// </summary>
    public class CommandBehaviorBinding
    {
        private static readonly MethodInfo OnEventRaisedMethod = typeof(CommandBehaviorBinding).GetMethod("OnEventRaised", BindingFlags.NonPublic | BindingFlags.Instance);

        public DependencyObject Owner { get; private set; }

        public EventInfo Event { get; private set; }

        public Delegate EventHandler { get; private set; }

        public IExecutionStrategy Strategy { get; private set; }

        /// <summary>The action run with the owner element each time the event is raised.</summary>
        public Action<object> Action { get; set; }

        /// <summary>Hands the named event of the owner, and only that one, on to the strategy.</summary>
        public void BindEvent(DependencyObject owner, string eventName)
        {
            if (Event != null)
            {
                Event.RemoveEventHandler(Owner, EventHandler);
            }
            Owner = owner;
            Event = owner.GetType().GetEvent(eventName, BindingFlags.Public | BindingFlags.Instance);
            if (Event == null)
            {
                throw new InvalidOperationException(string.Format("{0} has no event {1}", owner.GetType().Name, eventName));
            }
            EventHandler = Delegate.CreateDelegate(Event.EventHandlerType, this, OnEventRaisedMethod);
            Event.AddEventHandler(owner, EventHandler);
            Strategy = new ActionExecutionStrategy { Behavior = this };
        }

        private void OnEventRaised(object sender, EventArgs e)
        {
            Strategy.Execute(Owner);
        }
    }

    /// <summary>Runs the binding's action.</summary>
    public class ActionExecutionStrategy : IExecutionStrategy
    {
        public CommandBehaviorBinding Behavior { get; set; }

        public void Execute(object parameter)
        {
            if (Behavior.Action != null)
            {
                Behavior.Action(parameter);
            }
        }
    }
}
