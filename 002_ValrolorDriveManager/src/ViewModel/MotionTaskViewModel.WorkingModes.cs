/*
 * Shows wind working modes only for wind drive versions, and reloads this view and its active
 * sub-view in the background before refreshing the reload command's enabled state.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.View.OperationModes;
using Valrolor.DriveManager.ViewModel.OperationModes;
using Valrolor.DriveManager.ViewModel.UnitConversion;
using Valrolor.DriveManager.Resources;
using Valrolor.IO.CANopen;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Control = System.Windows.Controls.Control;
using System.Windows.Input;
using System.Windows.Threading;


namespace Valrolor.DriveManager.ViewModel
{
    partial class MotionTaskViewModel : AbstractViewModel
    {

        public bool DisplayWindWorkingModes
        {
            get
            {
                // True only for WIND_GEN and WIND_GRID; any other drive version hides the wind
                // modes.
                return ((Axis.DriveVersion == DriveVersionEnum.WIND_GEN) ||
                        (Axis.DriveVersion == DriveVersionEnum.WIND_GRID));
            }
        }

        void uploader_DoWork(object sender, DoWorkEventArgs e)
        {
            base.ReloadViewSync();
            // There may be no active sub-view, so it is reloaded only when set, after the base
            // view.
            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }

        void uploader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once DoWork has finished, so the reload command's enabled state reflects the
            // completed reload.
            reloadCommand.RaiseCanExecuteChanged();
        }
    }
}
