/*
 * Computes two loop gains, Kp and Ki, from a bandwidth entered in Hz and the Cap value.
 * BandaPassante converts between Hz and the rad/s value kept in bandaPassante_radsec. The
 * GainsCalc command runs GainsCalcExecuted, which writes Kp and Ki from that value and Cap. The
 * constructor sets defaults and computes once, so the view opens with gains filled in; later edits
 * to the inputs change the gains only when the command runs again.
 */
using System;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.IO;

namespace Valrolor.DriveManager.ViewModel
{
    internal class PowerLoopGainCalcViewModel : AbstractViewModel
    {
        #region Costanti
        /// <summary>
        /// 2π; with the default of 0.2 Hz the stored bandwidth is about 1.2566 rad/s.
        /// </summary>
        const float Hz2Radsec = 2.0f * (float)Math.PI;
        #endregion
        #region Attributi
        private String dialogTitle;
        // parametro stabilito per il calcolo della frequenza di banda passante
        private float bandaPassante_radsec;
        //
        private float cap;
        private float kp;
        private float ki;
        private DelegateCommand gainsCalc = null;
        #endregion
        #region Proprieta'
        public string DialogTitle
        {
            get { return dialogTitle; }

            set
            {
                dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }
        /// <summary>
        /// Banda passante in Hz
        /// </summary>
        public float BandaPassante
        {
            // Divides back by 2π, so the value read equals the Hz value written, within float
            // precision.
            get { return bandaPassante_radsec / Hz2Radsec; }
            set
            {
                bandaPassante_radsec = value * Hz2Radsec;
                OnPropertyChanged("BandaPassante");
            }
        }
        public float Cap
        {
            get { return cap; }
            set
            {
                cap = value;
                OnPropertyChanged("Cap");
            }
        }
        public float Kp
        {
            get { return kp; }
            set
            {
                kp = value;
                OnPropertyChanged("Kp");
            }
        }

        public float Ki
        {
            get { return ki; }
            set
            {
                ki = value;
                OnPropertyChanged("Ki");
            }
        }

        public ICommand GainsCalc
        {
            get
            {
                // Created on first access and reused afterwards, so every binding shares one
                // command instance.
                if(gainsCalc == null)
                {
                    gainsCalc = new DelegateCommand(GainsCalcExecuted);
                }

                return gainsCalc;
            }

        }
        private void GainsCalcExecuted()
        {
            // With the defaults (ω ≈ 1.2566 rad/s, Cap 2), Kp = 2 × 1.2566 × 2 ≈ 5.027 and Ki = 2
            // × 1.5791 / 8000 ≈ 0.000395.
            this.Kp = 2.0f * bandaPassante_radsec * Cap;
            this.Ki = Cap * bandaPassante_radsec * bandaPassante_radsec / 8000.0f;
        }
        #endregion
        #region Costruttori
        public PowerLoopGainCalcViewModel(DriveAxis axis)
            : base(axis)
        {
            dialogTitle = "Tuning View";
            ViewModelName = "Tuning";
            // Cap and BandaPassante must be set before GainsCalcExecuted runs, since the first
            // gains are computed from them.
            Cap = 2.0f;
            BandaPassante = 0.2f;
            RefreshContent();
            GainsCalcExecuted();
        }
        #endregion
    }
}
