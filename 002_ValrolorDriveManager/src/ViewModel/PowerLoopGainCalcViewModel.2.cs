/*
 * Computes proportional and integral gains for the power loop from a chosen bandwidth and Cap
 * gain. BandaPassante is entered in Hz and held internally in rad/s, and the GainsCalc command
 * turns the pair into Kp and Ki. The constructor applies defaults and runs the calculation once,
 * so the gains are filled in before any dialog shows them.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    /// <summary>
    /// To guide the user in the process of tuning of the drive.
    /// Permits to select the frequency bandwidth and the cap gain and derive the kp and ki gains.
    /// </summary>
    internal class PowerLoopGainCalcViewModel : AbstractViewModel
    {
        #region CONSTANTS
        /// <summary>
        /// Multiplying Hz by 2π gives rad/s; for example, 0.2 Hz is about 1.2566 rad/s.
        /// </summary>
        private const float Hz2Radsec = 2 * (float)Math.PI; // (/s) 
        #endregion

        #region FIELDS
        private string dialogTitle;
        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }

        // stored internally in [rad/s]
        private float bandaPassante_radsec;

        // external refering in [Hz]
        public float BandaPassante
        {
            get
            {
                return bandaPassante_radsec / Hz2Radsec;
            }
            set
            {
                bandaPassante_radsec = value * Hz2Radsec;
                OnPropertyChanged("BandaPassante");
            }
        }
        /// <summary>
        /// Cap gain
        /// </summary>
        private float cap;
        public float Cap
        {
            get { return cap; }
            set
            {
                cap = value;
                OnPropertyChanged("Cap");
            }
        }

        /// <summary>
        /// Kp gain
        /// </summary>
        private float kp;
        public float Kp
        {
            get { return kp; }
            set
            {
                kp = value;
                OnPropertyChanged("Kp");
            }
        }

        /// <summary>
        /// Ki gain
        /// </summary>
        private float ki;
        public float Ki
        {
            get { return ki; }
            set
            {
                ki = value;
                OnPropertyChanged("Ki");
            }
        }
        #endregion

        #region COMMANDS

        private DelegateCommand gainsCalc;

        public ICommand GainsCalc
        {
            get
            {
                if (gainsCalc == null)
                    gainsCalc = new DelegateCommand(GainsCalcExecuted);

                return gainsCalc;
            }
        }
        #endregion

        #region DELEGATES

        /// <summary>
        /// Kp = 2·ω·Cap and Ki = Cap·ω²/8000, with ω in rad/s. With the defaults (Cap 2, 0.2 Hz),
        /// Kp ≈ 5.027 and Ki ≈ 0.000395. Changing Cap or BandaPassante does not recompute the
        /// gains; the command has to run again.
        /// </summary>
        private void GainsCalcExecuted()
        {
            Kp = 2 * bandaPassante_radsec * cap;
            Ki = (cap * bandaPassante_radsec * bandaPassante_radsec) / 8000.0f;
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor
        /// </summary>
        public PowerLoopGainCalcViewModel(DriveAxis axis)
            : base(axis)
        {
            dialogTitle = "Tuning View";
            ViewModelName = "Tuning";
            Cap = 2.0f;
            BandaPassante = 0.2f;
            this.RefreshContent();
            GainsCalcExecuted();
        }
        #endregion
    }
}
