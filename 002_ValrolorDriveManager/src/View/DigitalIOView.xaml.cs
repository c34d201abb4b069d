/*
 * Code-behind of the digital standard I/O screen (tree item DigitalStandardIOView, view model DigitalIOViewModel); it only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class DigitalIOView : UserControl
    {
        public DigitalIOView()
        {
            InitializeComponent();
        }
    }
}
