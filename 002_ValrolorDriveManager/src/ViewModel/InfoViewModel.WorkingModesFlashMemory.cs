/*
 * Backs the Basic Info view for one drive axis. Its properties mirror object dictionary entries,
 * and its commands store, reload, erase or reset parameters on the drive, load a configuration
 * file, save the configuration to disk, and enable, disable or switch axes. The constructor pairs
 * each bindable property with an object dictionary key through AddProperty, registers optional
 * entries only when the drive's dictionary holds them, and sizes the hex buffer and axis name
 * length from the firmware configuration and version. Long drive operations run inside
 * WaitDialogViewModel or ProgressDialogViewModel instances that dialogService shows modally,
 * bracketed by messageBroker notifications so other view models can react. Most drive-changing
 * commands read statusWord first and refuse to act unless its masked value is one of an allowed
 * set.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using LibGIS.Net;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.ViewModel.Utilities;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using Valrolor.IO.Ethernet;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;
using Application = System.Windows.Application;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// View model for a single DriveAxis. Setters that mirror drive values write through
    /// UpdateObjectDictionary before raising PropertyChanged, so bound controls only show a value
    /// once it has been handed on for the drive. Command objects are built lazily on first access
    /// of their property, and the WaitDialogMethod delegates they run are assigned at that same
    /// moment.
    /// </summary>
    public partial class InfoViewModel : AbstractViewModel
    {
        /// <summary>
        /// True for both wind drive versions. DisplayBaseWorkingModes and DisplayAllWorkingModes
        /// then both return false, so the three flags never select more than one list.
        /// </summary>
        public bool DisplayWindWorkingModes
        {
            get
            {
                return axis.DriveVersion == DriveVersionEnum.WIND_GEN ||
                    axis.DriveVersion == DriveVersionEnum.WIND_GRID;

            }
        }

        //------------------------------------
        //
        // Specific Drive commands and functions.
        //
        //------------------------------------
        private Byte[] rpdFile = new Byte[0x80000];

        public Byte[] FlashMemory
        {
            get { return this.flashMemory; }
            set
            {
                this.flashMemory = value;
                UpdateObjectDictionary("FlashMemory", value);
                OnPropertyChanged("FlashMemory");
            }
        }
    }
}
