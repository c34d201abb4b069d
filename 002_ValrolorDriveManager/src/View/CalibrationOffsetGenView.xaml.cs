/*
 * Code-behind for a modal dialog that closes either through the routed Close command or through an
 * OK handler that reports acceptance.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class CalibrationOffsetGenView : Window
    {
        public CalibrationOffsetGenView ()
        {
            InitializeComponent();

            // Lets any Close command routed here close the window; ShowDialog then returns false.
            var closeCommandBinding = new System.Windows.Input.CommandBinding(
                System.Windows.Input.ApplicationCommands.Close);

            closeCommandBinding.Executed +=
                new System.Windows.Input.ExecutedRoutedEventHandler(CloseWindow);

            CommandBindings.Add(closeCommandBinding);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Legal only under ShowDialog, where the caller then receives true.
            this.DialogResult = true;
            this.Close();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
