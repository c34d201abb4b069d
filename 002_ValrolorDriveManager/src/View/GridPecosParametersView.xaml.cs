/*
 * Parameter panel code-behind that builds its declared controls and adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class GridPecosParametersView : UserControl
    {
        public GridPecosParametersView ()
        {
            InitializeComponent();
        }

        private void CommandTextBox_TextChanged()
        {
        }
    }
}
