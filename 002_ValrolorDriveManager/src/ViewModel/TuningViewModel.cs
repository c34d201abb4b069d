/*
 * Computes the speed-loop gains Kp and Ti from inertia, bandwidth, damping and the motor torque
 * constant. Inertia, bandwidth and damping exist only in this view model, while Kt is mapped to
 * the drive's motorKtConstant and read from the drive. The constructor sets defaults, reads Kt and
 * runs the calculation once, so Kp and Ti are filled before the screen first shows. The
 * CalcolaParametri command repeats the calculation on demand.
 */
using System;
using System.Windows.Input;

namespace Valrolor.DriveManager.ViewModel
{
    class TuningViewModel : AbstractViewModel
    {
        private string dialogTitle;

        /// <summary>
        /// Converts hertz to radians per second (2π, about 6.2832).
        /// </summary>
        private const float Hz2Radsec = (float)(2.0 * Math.PI);

        private float inerzia;
        private float bandaPassante_radsec;
        private float smorzamento;
        private float kt;

        private float kp;
        private float ti;

        private DelegateCommand calcolaParametri;

        public string DialogTitle
        {
            get
            {
                return this.dialogTitle;
            }
            set
            {
                this.dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }

        public float Inerzia
        {
            get
            {
                return this.inerzia;
            }

            set
            {
                this.inerzia = value;
                OnPropertyChanged("Inerzia");
            }
        }

        /// <summary>
        /// The user enters and sees hertz, but the value is stored in rad/s for the formulas.
        /// Setting 20 stores about 125.66, and reading it divides back to 20.
        /// </summary>
        public float BandaPassante
        {
            get
            {
                return this.bandaPassante_radsec/Hz2Radsec;
            }

            set
            {
                this.bandaPassante_radsec = value * Hz2Radsec;
                OnPropertyChanged("BandaPassante");
            }
        }

        public float Smorzamento
        {
            get
            {
                return this.smorzamento;
            }

            set
            {
                this.smorzamento = value;
                OnPropertyChanged("Smorzamento");
            }
        }

        public float Kt
        {
            get
            {
                return this.kt;
            }

            set
            {
                this.kt = value;
                OnPropertyChanged("Kt");
            }
        }

        public float Kp
        {
            get
            {
                return this.kp;
            }

            set
            {
                this.kp = value;
                OnPropertyChanged("Kp");
            }
        }

        public float Ti
        {
            get
            {
                return this.ti;
            }

            set
            {
                this.ti = value;
                OnPropertyChanged("Ti");
            }
        }

        public ICommand CalcolaParametri
        {
            get
            {
                if (calcolaParametri == null)
                {
                    calcolaParametri = new DelegateCommand(CalcolaParametriExecuted);
                }

                return calcolaParametri;
            }
        }

        /// <summary>
        /// Kp = √2·2ζωJ/Kt and Ti = 2ζ/ω, both rounded to four decimals. With J = 0.001, ω ≈
        /// 125.66, ζ = 1 and Kt = 1: Kp ≈ 0.2513·1.4142 ≈ 0.3554 and Ti ≈ 0.0159. Float division
        /// does not throw, so Kt = 0 gives an infinite Kp and zero bandwidth gives an infinite Ti.
        /// </summary>
        private void CalcolaParametriExecuted()
        {
            // Each step assigns through the property, so bindings are notified of the undivided,
            // unrounded intermediate values too.
            Kp = 2 * Smorzamento * bandaPassante_radsec * Inerzia;
            
            Ti = 2 * Smorzamento / bandaPassante_radsec;

            Kp = Kp / Kt;
            Kp *= (float)Math.Sqrt(2);

            Ti = (float)Math.Round(Ti, 4);
            Kp = (float)Math.Round(Kp, 4);
        }

        public TuningViewModel(Model.DriveAxis axis) : base(axis)
        {
            this.dialogTitle = "Tuning View";
            this.ViewModelName = "Tuning";

            Inerzia = 0.001f;
            BandaPassante = 20;
            Smorzamento = 1;
            // Registered only if the axis's object dictionary has motorKtConstant. Otherwise Kt
            // stays 0.
            AddProperty("Kt", "motorKtConstant");

            // Reads Kt from the drive before the calculation below uses it.
            RefreshContent();

            CalcolaParametriExecuted();
        }
    }
}
