/*
 * Code-behind for a WPF view; the constructor only loads its markup.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class HomingView
    {
        public HomingView()
        {
            InitializeComponent();
        }
    }
}
