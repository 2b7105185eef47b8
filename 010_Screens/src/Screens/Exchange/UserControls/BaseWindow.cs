using System.Windows;

namespace Screens.Exchange.UserControls
{
    public delegate void FinishedRoutedEventHandler(object sender, FinishedRoutedEventArgs e);

    /// <summary>
    /// Raised by an element of a layout when it has played once through (a slideshow after its
    /// last picture).
    /// </summary>
    public class FinishedRoutedEventArgs : RoutedEventArgs
    {
        public FinishedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    /// <summary>
    /// Window that hosts layouts; the Finished events of their elements bubble up to it.
    /// </summary>
    public class BaseWindow : Window
    {
        public static readonly RoutedEvent FinishedEvent = EventManager.RegisterRoutedEvent(
            "Finished", RoutingStrategy.Bubble, typeof(FinishedRoutedEventHandler), typeof(BaseWindow));

        public event FinishedRoutedEventHandler Finished
        {
            add { AddHandler(FinishedEvent, value); }
            remove { RemoveHandler(FinishedEvent, value); }
        }

        /// <summary>
        /// Raises Finished from the element, so that it bubbles up to the window.
        /// </summary>
        public static void RaiseFinished(UIElement element)
        {
            element.RaiseEvent(new FinishedRoutedEventArgs(FinishedEvent, element));
        }
    }
}
