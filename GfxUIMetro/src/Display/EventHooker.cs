/*
 * Made by BindCommandToEvent for one object: the handler it returns is added to the event named by
 * RoutedEventName and runs the command attached as TheCommandToRun each time the event is raised.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace GfxUIMetro.Display
{
    public class EventHooker
    {
        public DependencyObject ObjectWithAttachedCommand { get; set; }

        public Delegate GetNewEventHandlerToRunCommand(EventInfo eventInfo)
        {
            MethodInfo onEventRaised = typeof(EventHooker).GetMethod("OnEventRaised", BindingFlags.NonPublic | BindingFlags.Instance);
            return Delegate.CreateDelegate(eventInfo.EventHandlerType, this, onEventRaised);
        }

        private void OnEventRaised(object sender, EventArgs e)
        {
            ICommand command = BindCommandToEvent.GetTheCommandToRun(ObjectWithAttachedCommand);
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
