/*
 * Empty control for the first wizard step. Its constructor only loads markup that declares no
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.WizardIdentification
{
    /// <summary>
    /// Interaction logic for Step1.xaml
    /// </summary>
    public partial class step1 :UserControl
    {
        public step1()
        {
            InitializeComponent();
        }
    }
}
