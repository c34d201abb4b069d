using System;
using System.IO;
using System.Xml;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Windows.Input;

using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.View;
using Valrolor.DriveManager.Service.FrameworkDialogs.OpenFile;
using Valrolor.DriveManager.ViewModel.Utilities;

using Application = System.Windows.Application;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel of Wind axis info view
    /// </summary>
    public partial class InfoWindViewModel : AbstractViewModel
    {
        bool displayAllWorkingModes;

        /// <summary>
        /// Gets a flag representing if WorkingModes supported only by Wind axis have to be displayed or not
        /// </summary>
        public bool DisplayWindWorkingModes
        {
            get
            {
                return Axis.DriveVersion == DriveVersionEnum.WIND_GEN || this.Axis.DriveVersion == DriveVersionEnum.WIND_GRID;
            }
        }

        public bool DisplayBaseWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes)
                    return false;

                return !this.displayAllWorkingModes;
            }
        }

        /// <summary>
        /// Gets or sets a flag representing if all the WorkingModes (wind included) have to be displayed or not
        /// </summary>
        public bool DisplayAllWorkingModes
        {
            get
            {
                if (DisplayWindWorkingModes)
                    return false;

                return this.displayAllWorkingModes;
            }

            set // Serve solo per attivare/disattivare la visualizzazione dei workingModes su GUI
            {
                this.displayAllWorkingModes = value;
                OnPropertyChanged("DisplayAllWorkingModes");
                OnPropertyChanged("DisplayBaseWorkingModes");
            }
        }

        /// <summary>
        /// Gets or sets OperatingMode
        /// </summary>
        public OperatingModeEnum OperatingMode
        {
            get
            {
                return this.operatingMode;
            }

            set
            {
                this.operatingMode = value;
                UpdateObjectDictionary("OperatingMode", value);
                if (this.operatingMode == OperatingModeEnum.GantryMode)
                {
                    this.DisplayAllWorkingModes = true;
                }
                else
                {
                    this.DisplayAllWorkingModes = false;
                }
                OnPropertyChanged("OperatingMode");
            }
        }


        #region Enable/Disable Axis Command

        #endregion


        #region EEPRomManagment Command
        #endregion

        #region Commands
        #endregion
    }
}
