/*
 * Presents the fault state of one drive axis, read through the axis object dictionary and a
 * communication node. The constructor builds the fixed list of possible faults from
 * fault-description entries in the axis's basic object list, and registers the simple properties
 * with object names. Each upload pass reads the fault status words to rebuild the active faults,
 * then reads one of two fault-history layouts. A pass runs either through the uploader worker,
 * from the reload command, or directly from the internalMonitor polling loop, which runs between
 * SetActive and SetInactive. Both paths replace the activeFaults and faultsHistory lists and raise
 * change notifications for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System.ComponentModel;
using System.Windows;
using Valrolor.IO.CANopen;
using Valrolor.DriveManager.View.FaultConfig;
using Xceed.Wpf.Toolkit;
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel
{
    internal partial class FaultDisplayViewModel : AbstractViewModel
    {

        #region Model
        #endregion
        /// <summary>
        /// True, if the current axis supports parking capable faults. False otherwise.
        /// </summary>
        public bool IsParkingCapable
        {
            get
            {
                return isParkingCapable;
            }
            set
            {
                isParkingCapable = value;
                OnPropertyChanged("IsParkingCapable");
            }
        }

        #region Commands
        #endregion


        #region ShowFaultDialog

        #endregion ShowFaultDialog

        #region ShowFaultDescDialog

        #endregion 

        #region EmptyFaultHistoryCommand
        #endregion
    }
}
