// Stand-in for Xceed.Wpf.Toolkit (the Extended WPF Toolkit, not served on NuGet): its MessageBox
// control, here a plain WPF Control whose static Show calls open the standard WPF message box with
// the same text, caption, buttons and image and return the button the user pressed.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class MessageBox : Control
    {
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner == null
                ? System.Windows.MessageBox.Show(messageText, caption, button, icon)
                : System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
        }
    }
}
