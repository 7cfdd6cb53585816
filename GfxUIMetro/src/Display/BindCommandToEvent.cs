/*
 * Lets XAML attach a command to any public instance event of an element by naming the event.
 * Setting RoutedEventName fires a callback. The callback looks the event up by reflection on the
 * element's runtime type and subscribes the handler that an EventHooker, holding that element,
 * builds for the event. TheCommandToRun stores the command on the same element.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace GfxUIMetro.Display
{
    public class BindCommandToEvent
    {
        public static readonly DependencyProperty TheCommandToRunProperty = DependencyProperty.RegisterAttached("TheCommandToRun", typeof(ICommand), typeof(BindCommandToEvent), new FrameworkPropertyMetadata((ICommand)null));
        public static ICommand GetTheCommandToRun(DependencyObject d) { return (ICommand)d.GetValue(TheCommandToRunProperty); }
        public static void SetTheCommandToRun(DependencyObject d, ICommand value) { d.SetValue(TheCommandToRunProperty, value); }

        public static readonly DependencyProperty RoutedEventNameProperty = DependencyProperty.RegisterAttached("RoutedEventName", typeof(string), typeof(BindCommandToEvent), new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(OnRoutedEventNameChanged)));
        public static string GetRoutedEventName(DependencyObject d) { return (string)d.GetValue(RoutedEventNameProperty); }
        public static void SetRoutedEventName(DependencyObject d, string value) { d.SetValue(RoutedEventNameProperty, value); }
        private static void OnRoutedEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string newEventName = (string)e.NewValue;
            // A null or empty name subscribes nothing. Each later non-empty value adds one more
            // subscription, and none is removed here.
            if (!string.IsNullOrEmpty(newEventName))
            {
                EventHooker handler = new EventHooker
                {
                    ObjectWithAttachedCommand = d
                };
                // The lookup is case-sensitive and covers only public instance events. An unknown
                // name gives null, and then nothing is attached and no error is raised.
                EventInfo eventInfo = d.GetType().GetEvent(newEventName, BindingFlags.Public | BindingFlags.Instance);
                if (eventInfo != null)
                    eventInfo.AddEventHandler(d, handler.GetNewEventHandlerToRunCommand(eventInfo));
            }
        }
    }

}
