/*
 * Digital I/O panel whose code only runs InitializeComponent and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class DigitalIODsPumpView : UserControl
    {
        public DigitalIODsPumpView ()
        {
            InitializeComponent();
        }
    }
}
