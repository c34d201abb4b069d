/*
 * Computes the controller gains Kp and Ti for a drive axis from inertia, bandwidth and damping.
 * BandaPassante is shown in hertz but stored in rad/s, so the calculation works in rad/s. The
 * constructor sets defaults, registers Kt with the base class against motorKtConstant and calls
 * RefreshContent before the first calculation.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.View;
using log4net;
using Domain = Valrolor.DriveManager.Model.Domain;

namespace Valrolor.DriveManager.ViewModel
{
    class TuningViewModel : AbstractViewModel
    {      
        /// <summary>
        /// Multiplying hertz by 2π gives rad/s, so 20 Hz is stored as about 125.66 rad/s.
        /// </summary>
        private const float Hz2Radsec = 2 * (float)Math.PI ;

        string dialogTitle;
        float inerzia;
        float bandaPassante_radsec;
        float smorzamento;
        float kt ;
        float kp ;
        float ti ;
        DelegateCommand calcolaParametri;

       

        #region Public Properties

        public string DialogTitle
        {
            get { return dialogTitle; }
            set { dialogTitle = value; OnPropertyChanged("DialogTitle"); }
        }

        public float Inerzia
        {
            get { return inerzia; }
            set { inerzia = value; OnPropertyChanged("Inerzia"); }
        }

        public float BandaPassante
        {
            // The getter divides by the same factor, so a value set in hertz reads back in hertz.
            get { return bandaPassante_radsec / Hz2Radsec; }
            set { bandaPassante_radsec = value * Hz2Radsec; OnPropertyChanged("BandaPassante"); }
        }

        public float Smorzamento
        {
            get { return smorzamento; }
            set { smorzamento = value; OnPropertyChanged("Smorzamento"); }
        }        

        public float Kt
        {
            get { return kt; }
            set { kt = value; OnPropertyChanged("Kt"); }
        }

        public float Kp
        {
            get { return kp; }
            set { kp = value; OnPropertyChanged("Kp"); }
        }

        public float Ti
        {
            get { return ti; }
            set { ti = value; OnPropertyChanged("Ti"); }
        }


        #endregion



        #region Public Commands
        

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


        private void CalcolaParametriExecuted()
        {
            // With the defaults (0.001, 125.66 rad/s, 1), Kp = 2·1·125.66·0.001 ≈ 0.2513 and Ti =
            // 2/125.66 ≈ 0.0159. Kp is then divided by Kt and multiplied by √2. A Kt of zero makes
            // float Kp infinite or NaN, and a zero bandwidth makes Ti infinite. Each assignment
            // raises PropertyChanged, so intermediate values are published too.
            Kp = 2*Smorzamento * bandaPassante_radsec * Inerzia;
            Ti = 2*Smorzamento / bandaPassante_radsec;
            Kp = Kp / Kt;
            Kp = Kp * (float)Math.Sqrt(2);

            // Rounding to four decimals turns 0.015915 into 0.0159.
            Ti = (float)Math.Round(Ti, 4);
            Kp = (float) Math.Round(Kp, 4);

        }

        #endregion

        #region Constructor

        public TuningViewModel (DriveAxis axis) : base(axis)
        {
            dialogTitle = "Tuning View";
            ViewModelName = "Tuning";

            Inerzia = 0.001F;
            BandaPassante = 20;
            Smorzamento = 1;
            
            AddProperty("Kt", "motorKtConstant");            
            RefreshContent();

            // Gains are computed at once using whatever Kt holds after RefreshContent.
            CalcolaParametriExecuted();
        }

        #endregion
    }
}
