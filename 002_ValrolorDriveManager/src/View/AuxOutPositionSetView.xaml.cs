/*
 * Dialog window whose OK button closes it with a positive result, while the Close command closes
 * it without one.
 */
using System.Windows;
using System.Windows.Input;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for AuxOutPositionSetView.xaml
    /// </summary>
    
    public partial class AuxOutPositionSetView : Window
    {
        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuxOutPositionSetView"/> class.
        /// </summary>
        public AuxOutPositionSetView()
        {
            InitializeComponent();
            // Binding ApplicationCommands.Close lets any control issuing that command close the
            // window; DialogResult stays unset, so ShowDialog returns false.
            CommandBinding cmdBinding = new CommandBinding(ApplicationCommands.Close);
            cmdBinding.Executed += CloseWindow;
            CommandBindings.Add(cmdBinding);
        }
        #endregion
        #region methods

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is valid only for a window opened with ShowDialog.
            DialogResult = true;
            Close();
        }
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Event Handlers

    }
}
