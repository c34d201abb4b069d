/*
 * Another digital I/O panel; its code only builds declared controls, nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class DigitalIONewDR2020View : UserControl
    {
        public DigitalIONewDR2020View ()
        {
            InitializeComponent();
        }
    }
}
