/*
 * WPF view code-behind; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class BoatTorqueView
    {
        public BoatTorqueView()
        {
            InitializeComponent();
        }
    }
}
