/*
 * Code-behind with no logic of its own: the constructor loads the view's XAML markup and nothing
 * else.
 */
using Valrolor.DriveManager.ViewModel;
using Valrolor.IO;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class DigitalIODs2020View
    {
        public DigitalIODs2020View()
        {
            InitializeComponent();
        }
    }
}
