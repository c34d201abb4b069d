/*
 * Control for the third wizard step: its markup binds the values of step3ViewModel.
 */
using System.Windows;
using System.Windows.Controls;


namespace Valrolor.DriveManager.View.WizardIdentification
{
    /// <summary>
    /// Interaction logic for step3.xaml
    /// </summary>
    public partial class step3 :UserControl 
    {
        public step3()
        {
            InitializeComponent();
        }
    }
}
