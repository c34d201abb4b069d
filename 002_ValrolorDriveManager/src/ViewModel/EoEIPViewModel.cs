/*
 * Edits an IPv4 address and a gateway as four separate bytes each, most significant first. These
 * bytes are not paired with any dictionary entry, so values reach the drive or the screen only
 * when a command runs. DownloadCommand packs each group of four bytes into a 32-bit word and
 * writes it. UploadCommand reads both words back and splits them into bytes through the property
 * setters, which raises a notification for each byte. All bytes are 0 until an upload runs.
 */
using Valrolor.DriveManager.View;
using System;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    internal class EoEIPViewModel : AbstractViewModel
    {
        #region private variable

        private byte ip_msb;
        private byte ip_umb;
        private byte ip_lmb;
        private byte ip_lsb;

        private byte gtw_msb;
        private byte gtw_umb;
        private byte gtw_lmb;
        private byte gtw_lsb;

        private DelegateCommand downloadCommand;
        private DelegateCommand uploadCommand;

        #endregion

        #region constructor
        /// <summary>
        /// No AddProperty calls are made here, unlike the other views, so none of the eight bytes
        /// has a dictionary pairing.
        /// </summary>
        public EoEIPViewModel(Valrolor.DriveManager.Model.DriveAxis axis) : base(axis)
        {
            ViewModelName = "EoE IP Configuration";
        }

        #endregion


        #region public parameters

        public byte Ip_msb
        {
            set
            {
                ip_msb = value;
                OnPropertyChanged("Ip_msb");
            }

            get
            {
                return ip_msb;
            }
        }

        public byte Ip_umb
        {
            set
            {
                ip_umb = value;
                OnPropertyChanged("Ip_umb");
            }

            get
            {
                return ip_umb;
            }
        }

        public byte Ip_lmb
        {
            set
            {
                ip_lmb = value;
                OnPropertyChanged("Ip_lmb");
            }

            get
            {
                return ip_lmb;
            }
        }

        public byte Ip_lsb
        {
            set
            {
                ip_lsb = value;
                OnPropertyChanged("Ip_lsb");
            }

            get
            {
                return ip_lsb;
            }
        }




        public byte Gtw_msb
        {
            set
            {
                gtw_msb = value;
                OnPropertyChanged("Gtw_msb");
            }

            get
            {
                return gtw_msb;
            }
        }

        public byte Gtw_umb
        {
            set
            {
                gtw_umb = value;
                OnPropertyChanged("Gtw_umb");
            }

            get
            {
                return gtw_umb;
            }
        }

        public byte Gtw_lmb
        {
            set
            {
                gtw_lmb = value;
                OnPropertyChanged("Gtw_lmb");
            }

            get
            {
                return gtw_lmb;
            }
        }

        public byte Gtw_lsb
        {
            set
            {
                gtw_lsb = value;
                OnPropertyChanged("Gtw_lsb");
            }

            get
            {
                return gtw_lsb;
            }
        }



        #endregion
        #region Commands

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

        private void DownloadExecuted()
        {


            // Packs msb into bits 24 to 31 down to lsb in bits 0 to 7; for example, bytes 10, 0,
            // 0, 5 give 0x0A000005.
            uint ip_w = (((uint)Ip_msb << 24) | ((uint)Ip_umb << 16) | ((uint)Ip_lmb << 8) | (uint)Ip_lsb);

            var gateway = ((uint)Gtw_msb << 24) | ((uint)Gtw_umb << 16) | ((uint)Gtw_lmb << 8) | (uint)Gtw_lsb;


            // Each word is written only if the axis's object dictionary holds the entry; a missing
            // entry is skipped without any message.
            if (Axis.OD.findObject("ip_address") != null)
            {
                dataService.Write("ip_address", ip_w);              
            }
            if (Axis.OD.findObject("gateway_address") != null)
            {
                
                dataService.Write("gateway_address", gateway);
            
            }

        }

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

        private void UploadExecuted()
        {


            // Both start at 0, so an absent entry yields 0 for all four of its bytes.
            UInt32 ip_w=0; ;
            UInt32 gtw_w=0; ;

            if (Axis.OD.findObject("ip_address") != null)
            {
                ip_w = (UInt32)dataService.ReadUpdated("ip_address");             
            }
            if (Axis.OD.findObject("gateway_address") != null)
            {
                gtw_w = (UInt32)dataService.ReadUpdated("gateway_address");
         
            }

           
            // The masks and shifts undo the packing in DownloadExecuted; for example, 0x0A000005
            // gives 10, 0, 0, 5.
            Ip_msb = (byte)((ip_w & 0xFF000000) >> 24);
            Ip_umb = (byte)((ip_w & 0xFF0000) >> 16);
            Ip_lmb = (byte)((ip_w & 0xFF00) >> 8);
            Ip_lsb = (byte)((ip_w & 0xFF));
            Gtw_msb = (byte)((gtw_w & 0xFF000000) >> 24);
            Gtw_umb = (byte)((gtw_w & 0xFF0000) >> 16);
            Gtw_lmb = (byte)((gtw_w & 0xFF00) >> 8);
            Gtw_lsb = (byte)((gtw_w & 0xFF));  


        }


       

        #endregion

    }
}
