/*
 * Links an element's event to an Action<object> through attached properties. Setting Event or
 * Action first creates one CommandBehaviorBinding, kept in a private attached property on the
 * element. Both properties therefore share it, whichever is set first. Changing Event moves the
 * handler to the new event, while changing Action only replaces what runs.
 */
using System;
using System.Windows;

namespace BusinessSystemExternalControlsLibrary.AttachedCommandBehavior
{
    /// <summary>
    /// Attached properties that run a view model's Action&lt;object&gt; when an event of the element
    /// is raised, e.g. acb:CommandBehavior.Event="SelectionChanged" acb:CommandBehavior.Action="{Binding X}".
    /// The action gets the element.
    /// </summary>
    public static class CommandBehavior
    {
        /// <summary>
        /// Private, so markup can't set it; only FetchOrCreateBinding reads or writes it.
        /// </summary>
        private static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached("Behavior", typeof(CommandBehaviorBinding), typeof(CommandBehavior));

        /// <summary>
        /// The empty default doesn't run OnEventChanged. Any later name that is not a public
        /// instance event of the element's type makes BindEvent throw.
        /// </summary>
        public static readonly DependencyProperty EventProperty =
            DependencyProperty.RegisterAttached("Event", typeof(string), typeof(CommandBehavior), new FrameworkPropertyMetadata(string.Empty, OnEventChanged));

        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.RegisterAttached("Action", typeof(Action<object>), typeof(CommandBehavior), new FrameworkPropertyMetadata(null, OnActionChanged));

        public static string GetEvent(DependencyObject d)
        {
            return (string)d.GetValue(EventProperty);
        }

        public static void SetEvent(DependencyObject d, string value)
        {
            d.SetValue(EventProperty, value);
        }

        public static Action<object> GetAction(DependencyObject d)
        {
            return (Action<object>)d.GetValue(ActionProperty);
        }

        public static void SetAction(DependencyObject d, Action<object> value)
        {
            d.SetValue(ActionProperty, value);
        }

        /// <summary>
        /// Created on first use and then reused, so an element never gets a second binding.
        /// </summary>
        private static CommandBehaviorBinding FetchOrCreateBinding(DependencyObject d)
        {
            CommandBehaviorBinding binding = (CommandBehaviorBinding)d.GetValue(BehaviorProperty);
            if (binding == null)
            {
                binding = new CommandBehaviorBinding();
                d.SetValue(BehaviorProperty, binding);
            }
            return binding;
        }

        private static void OnEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FetchOrCreateBinding(d).BindEvent(d, (string)e.NewValue);
        }

        private static void OnActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null action is allowed; the strategy then does nothing when the event is raised.
            FetchOrCreateBinding(d).Action = (Action<object>)e.NewValue;
        }
    }
}
