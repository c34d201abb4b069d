/*
 * Dialog window that reports true through DialogResult from its Ok handler, and closes with no
 * result set when the Close command is executed.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for CalibrationOffsetPumpX3X4View.xaml
    /// </summary>
    public partial class CalibrationOffsetPumpX3X4View : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CalibrationOffsetPumpX3X4View()
        {
            InitializeComponent();

            CommandBinding cb = new CommandBinding(ApplicationCommands.Close);


            cb.Executed += CloseWindow;

            CommandBindings.Add(cb);
        }

        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult already ends a window opened with ShowDialog. It throws if the
            // window was shown any other way.
            DialogResult = true;
            Close();
        }

        private void CloseWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
