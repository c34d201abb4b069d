/*
 * Edits an IPv4 address and a gateway address as four separate octets each, most significant
 * first. The octet properties only hold values for the view. Nothing reaches the drive until the
 * Download command packs each set of four octets into a 32-bit value and writes it. The Upload
 * command reads the two 32-bit values back and splits them into octets. Both commands first check
 * whether the axis object dictionary contains ip_address or gateway_address and skip whichever is
 * absent.
 */
using Valrolor.DriveManager.Model;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// ViewModel for the EoE IP configuration view
    /// </summary>
    class EoEIPViewModel : AbstractViewModel
    {
        /// <summary>
        /// Octets of the IP address: msb is bits 31 to 24, umb is bits 23 to 16, lmb is bits 15 to
        /// 8, and lsb is bits 7 to 0.
        /// </summary>
        private byte ip_msb;
        private byte ip_umb;
        private byte ip_lmb;
        private byte ip_lsb;

        /// <summary>
        /// Gateway octets, with the same layout as the IP address.
        /// </summary>
        private byte gtw_msb;
        private byte gtw_umb;
        private byte gtw_lmb;
        private byte gtw_lsb;

        /// <summary>
        /// Initializes a new instance of the <see cref="EoEIPViewModel" /> class.
        /// </summary>
        public EoEIPViewModel(DriveAxis axis) : base(axis)
        {
            // No AddProperty pairings are made, so the octets are not bound to dictionary entries,
            // and only the two commands transfer them.
            ViewModelName = "EoE IP Configuration";
        }

        #region PROPERTIES

        /// <summary>
        /// Octet setters store and notify only; edits stay local until DownloadCommand runs.
        /// </summary>
        public byte Ip_msb
        {
            get { return ip_msb; }
            set
            {
                ip_msb = value;
                OnPropertyChanged("Ip_msb");
            }
        }

        public byte Ip_umb
        {
            get { return ip_umb; }
            set
            {
                ip_umb = value;
                OnPropertyChanged("Ip_umb");
            }
        }

        public byte Ip_lmb
        {
            get { return ip_lmb; }
            set
            {
                ip_lmb = value;
                OnPropertyChanged("Ip_lmb");
            }
        }

        public byte Ip_lsb
        {
            get { return ip_lsb; }
            set
            {
                ip_lsb = value;
                OnPropertyChanged("Ip_lsb");
            }
        }

        public byte Gtw_msb
        {
            get { return gtw_msb; }
            set
            {
                gtw_msb = value;
                OnPropertyChanged("Gtw_msb");
            }
        }

        public byte Gtw_umb
        {
            get { return gtw_umb; }
            set
            {
                gtw_umb = value;
                OnPropertyChanged("Gtw_umb");
            }
        }

        public byte Gtw_lmb
        {
            get { return gtw_lmb; }
            set
            {
                gtw_lmb = value;
                OnPropertyChanged("Gtw_lmb");
            }
        }

        public byte Gtw_lsb
        {
            get { return gtw_lsb; }
            set
            {
                gtw_lsb = value;
                OnPropertyChanged("Gtw_lsb");
            }
        }

        #endregion PROPERTIES

        #region COMMANDS

        #region DOWNLOAD COMMAND

        /// <summary>
        /// Command for Download Button
        /// </summary>
        private DelegateCommand downloadCommand;

        /// <summary>
        /// Gets the DownloadCommand.
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                if (downloadCommand == null)
                {
                    downloadCommand = new DelegateCommand(DownloadExecuted);
                }

                return downloadCommand;
            }
        }

        /// <summary>
        /// Method for DownloadCommand execute.
        /// </summary>
        private void DownloadExecuted()
        {
            // Each byte is shifted into its octet position and the results are ORed; for example,
            // 10, 0, 0, 1 gives 0x0A000001. The shifts run in int, so an msb of 128 or more gives
            // a negative int, and in an unchecked context the uint cast keeps the same bit
            // pattern.
            uint ip = (uint)(Ip_msb << 24 | Ip_umb << 16 | Ip_lmb << 8 | Ip_lsb);
            uint gtw = (uint)(Gtw_msb << 24 | Gtw_umb << 16 | Gtw_lmb << 8 | Gtw_lsb);

            //Write only the objects the axis provides
            if(Axis.OD.findObject( "ip_address") != null)
                    dataService.Write("ip_address", ip);
            if(Axis.OD.findObject("gateway_address") != null)
                    dataService.Write("gateway_address", gtw);
        }

        #endregion DOWNLOAD COMMAND

        #region UPLOAD COMMAND

        /// <summary>
        /// Command for Upload Button
        /// </summary>
        private DelegateCommand uploadCommand;

        /// <summary>
        /// Gets the UploadCommand.
        /// </summary>
        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    uploadCommand = new DelegateCommand(UploadExecuted);
                }

                return uploadCommand;
            }
        }

        /// <summary>
        /// Method for UploadCommand execute.
        /// </summary>
        private void UploadExecuted()
        {
            uint ip = 0;
            uint gtw = 0;

            if(Axis.OD.findObject( "ip_address") != null)
                ip = (uint)dataService.ReadUpdated("ip_address");
            if(Axis.OD.findObject("gateway_address") != null)
                gtw = (uint)dataService.ReadUpdated("gateway_address");

            // Masks out each octet and shifts it down, the reverse of the packing in
            // DownloadExecuted; for example, 0x0A000001 gives 10, 0, 0, 1. Each octet setter
            // raises its own notification, so the view refreshes all eight fields.
            Ip_msb = (byte)((ip & 0xFF000000) >> 24);
            Ip_umb = (byte)((ip & 0x00FF0000) >> 16);
            Ip_lmb = (byte)((ip & 0x0000FF00) >> 8);
            Ip_lsb = (byte)((ip & 0x000000FF));

            Gtw_msb = (byte)((gtw & 0xFF000000) >> 24);
            Gtw_umb = (byte)((gtw & 0x00FF0000) >> 16);
            Gtw_lmb = (byte)((gtw & 0x0000FF00) >> 8);
            Gtw_lsb = (byte)((gtw & 0x000000FF));
        }

        #endregion UPLOAD COMMAND

        #endregion COMMANDS
    }
}
