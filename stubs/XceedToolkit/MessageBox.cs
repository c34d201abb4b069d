// Stand-in for Xceed.Wpf.Toolkit.MessageBox of the Extended WPF Toolkit (not served here): the Show
// overloads 004 calls, each shown as WPF's own message box, owned by the given window when there is one.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }

        public static MessageBoxResult Show(Window owner, string messageText)
        {
            return Show(owner, messageText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            if (owner == null)
                return System.Windows.MessageBox.Show(messageText, caption, button, icon);
            return System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
        }
    }
}
