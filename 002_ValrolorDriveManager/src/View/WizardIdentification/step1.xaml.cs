/*
 * Control for the first wizard step: its markup binds the values of step1ViewModel.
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
