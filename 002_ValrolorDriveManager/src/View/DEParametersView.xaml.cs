/*
 * User control code that only builds its declared controls and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class DEParametersView : UserControl
    {
        public DEParametersView ()
        {
            InitializeComponent();
        }
    }
}
