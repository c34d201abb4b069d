/*
 * Empty control for the second wizard step. Its constructor only loads markup that declares no
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.WizardIdentification
{
    /// <summary>
    /// Interaction logic for step2.xaml
    /// </summary>
    public partial class step2 :UserControl 
    {
        public step2()
        {
            InitializeComponent();
        }
    }
}
