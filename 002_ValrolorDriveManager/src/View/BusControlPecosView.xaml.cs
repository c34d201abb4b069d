/*
 * Bus-control panel code-behind; the constructor builds the declared controls and the class adds
 * nothing further.
 */
using Microsoft.Win32;
using Valrolor.DriveManager.ViewModel;
using Valrolor.DriveManager.ViewModel.Oscilloscope;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View
{
    public partial class BusControlPecosView : UserControl
    {
        #region Constructor
        public BusControlPecosView ()
        {
            InitializeComponent();
        }
        #endregion
    }
}
