/*
 * Text box that selects all its text when it gets keyboard focus or is double-clicked. A click on
 * an unfocused box only gives it focus, so the click does not move the caret and undo the
 * selection. All three handlers are added with handledEventsToo set to true, so they run even
 * after TextBox has marked the event handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Valrolor.DriveManager.Controls
{
    public class ClickSelectTextBox : CommandTextBox
    {
        public ClickSelectTextBox()
            : base()
        {
            this.AddHandler(TextBox.PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            this.AddHandler(TextBox.GotKeyboardFocusEvent,
                new RoutedEventHandler(SelectAllText), true);
            this.AddHandler(TextBox.MouseDoubleClickEvent,
                new RoutedEventHandler(SelectAllText), true);
        }

        private static void SelectivelyIgnoreMouseButton(object sender,
            MouseButtonEventArgs e)
        {
            DependencyObject depObject = e.OriginalSource as UIElement;
            // Walks up the visual tree from the clicked element to the enclosing TextBox; clicks
            // outside any TextBox are left alone.
            while (depObject != null && !(depObject is TextBox))
            {
                // Get the parent of the current dependency object.
                depObject = VisualTreeHelper.GetParent(depObject);
            }
            if (depObject != null)
            {
                TextBox textBox = (TextBox)depObject;
                // A click in an already-focused box passes through, so the caret can still be
                // placed normally.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the focus wasn't already in the text box, set the focus
                    // and ignore the button click.
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private static void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Only acts when the event's original source is itself a TextBox; events from its
            // inner parts are ignored.
            TextBox tb = e.OriginalSource as TextBox;
            if (tb != null)
            {
                tb.SelectAll();
            }
        }
    }
}
