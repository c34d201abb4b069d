/*
 * Code-behind for a WPF view whose constructor just loads its markup.
 */
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class ValvotoVelocityView
    {
        public ValvotoVelocityView()
        {
            InitializeComponent();
        }
    }
}
