// Stand-in for the Extended WPF Toolkit's MessageBox (Xceed.Wpf.Toolkit), which is not served here:
// the overloads the code calls, shown through WPF's own message box with the same arguments.
using System.Windows;

namespace Xceed.Wpf.Toolkit
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return System.Windows.MessageBox.Show(text);
        }

        public static MessageBoxResult Show(Window owner, string text)
        {
            return owner == null ? System.Windows.MessageBox.Show(text) : System.Windows.MessageBox.Show(owner, text);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(text, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner == null ? System.Windows.MessageBox.Show(text, caption, button, icon)
                                 : System.Windows.MessageBox.Show(owner, text, caption, button, icon);
        }
    }
}
