/*
 * Edits the DC bus voltage controller of a drive axis: gains, voltage reference and its rate
 * limit, automatic or fixed reference with margin, and current and power limits. The constructor
 * binds each editable property to a drive object through AddProperty, and the setters pass new
 * values to UpdateObjectDictionary. Some properties come in mirrored pairs, such as a display enum
 * and its raw value, or a raw limit and a derived value. Their setters call each other, and
 * equality checks stop the recursion. Refresh and reload calls are passed on to ActiveViewModel
 * when one is set.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using System;
using System.Windows.Controls;

namespace Valrolor.DriveManager.ViewModel
{
    class BusControlPecosViewModel : AbstractViewModel
    {
        /// <summary>
        /// Child view model that RefreshContent and ReloadViewSync pass their calls on to; while it
        /// is null, nothing is passed on.
        /// </summary>
        private AbstractViewModel activeViewModel;
        public AbstractViewModel ActiveViewModel
        {
            get { return this.activeViewModel; }
            set
            {
                this.activeViewModel = value;
            }
        }

        private Control activeItem;
        public Control ActiveItem
        {
            get { return this.activeItem; }
            set
            {
                this.activeItem = value;
                this.OnPropertyChanged("ActiveItem");
            }
        }
        private float kP;
        public float KP
        {
            get
            {
                return this.kP;
            }
            set
            {
                this.kP = value;
                this.OnPropertyChanged("KP");
                this.UpdateObjectDictionary("KP", value);
            }
        }

        private float kI;
        public float KI
        {
            get
            {
                return this.kI;
            }
            set
            {
                this.kI = value;
                this.OnPropertyChanged("KI");
                this.UpdateObjectDictionary("KI", value);
            }
        }

        private BusReferenceEnum busReferenceDisplay;
        public BusReferenceEnum BusReferenceDisplay
        {
            get
            {
                return this.busReferenceDisplay;
            }
            set
            {
                this.busReferenceDisplay = value;
                this.OnPropertyChanged("BusReferenceDisplay");

                // The raw reference is the enum's integer value times 1000. The comparison ends
                // the loop with BusReference, whose setter sets this property back.
                if (this.BusReference != (uint)(((int)this.busReferenceDisplay) * 1000))
                {
                    this.BusReference = (uint)(((int)this.busReferenceDisplay) * 1000);
                }
            }
        }
        
        private float busReference;
        public float BusReference
        {
            get
            {
                return this.busReference;
            }
            set
            {
                this.busReference = value;
                this.OnPropertyChanged("BusReference");

                // The enum is synced only in combobox mode. Exactly 680000 selects BR_680_VDC, and
                // every other value selects BR_730_VDC, which then rewrites the reference to that
                // entry's value × 1000 if the two differ.
                if (this.IsBusReferenceCombobox)
                {
                    if (this.busReference == 680000.0f)
                    {
                        this.BusReferenceDisplay = BusReferenceEnum.BR_680_VDC;
                    }
                    else
                    {
                        this.BusReferenceDisplay = BusReferenceEnum.BR_730_VDC;
                    }
                }

                this.UpdateObjectDictionary("BusReference", this.busReference);
            }
        }

        private float busReferenceRateLimit;
        public float BusReferenceRateLimit
        {
            get
            {
                return busReferenceRateLimit;
            }
            set
            {
                this.busReferenceRateLimit = value;
                this.OnPropertyChanged("BusReferenceRateLimit");
                this.UpdateObjectDictionary("BusReferenceRateLimit", value);
            }
        }

        private UInt32 ratedCurrent;
        public UInt32 RatedCurrent
        {
            get
            {
                return this.ratedCurrent;
            }
            set
            {
                this.ratedCurrent = value;
                // Keeps the current limit in amperes fixed while the rated current changes, by
                // recomputing the CiA402 value; e.g. a 10 A limit with RatedCurrent 5000 gives 10
                // / 5 × 1000 = 2000. This runs only when writeEnabled is true.
                if (writeEnabled == true)
                {
                    this.MaximumCurrentCiA402 = (UInt16)(((double)this.MaximumCurrent) / (((float)value) / 1000) * 1000);
                }
                this.UpdateObjectDictionary("RatedCurrent", value);
                this.OnPropertyChanged("MaximumCurrent");
            }
        }

        private UInt16 maximumCurrentCiA402;
        public UInt16 MaximumCurrentCiA402
        {
            get
            {
                return maximumCurrentCiA402;
            }
            set
            {
                this.maximumCurrentCiA402 = value;
                // The limit in amperes is RatedCurrent / 1000 × value / 1000, rounded to two
                // decimals; e.g. 5000 and 2000 give 10.00. The field is set directly, so
                // MaximumCurrent's setter does not run again.
                this.maximumCurrent = (double)(((float)this.RatedCurrent) / 1000) * (value / 1000f);
                this.maximumCurrent = Math.Round(this.maximumCurrent, 2);
                this.UpdateObjectDictionary("MaximumCurrentCiA402", value);
                this.OnPropertyChanged("MaximumCurrent");
            }
        }
        
        private double maximumCurrent;
        public double MaximumCurrent
        {
            get
            {
                return maximumCurrent;
            }
            set
            {
                // The value in amperes is accepted only when writeEnabled is true and is converted back into
                // the CiA402 value. The UInt16 cast truncates: 10.004 A at RatedCurrent 5000 gives
                // 2000.8, stored as 2000. Otherwise the input is ignored.
                if (writeEnabled == true)
                {
                    this.MaximumCurrentCiA402 = (UInt16)(((double)value) / (((float)this.RatedCurrent) / 1000) * 1000);
                }
            }
        }

        private float maxGridPower;
        public float MaxGridPower
        {
            get
            {
                return this.maxGridPower;
            }
            set
            {
                this.maxGridPower = value;
                // MaximumPower is MaxGridPower / 1000 × RatedGridPower; e.g. 800 and 50 give 40.
                this.maximumPower = ((float)value) / 1000.0f * this.RatedGridPower;
                this.UpdateObjectDictionary("MaxGridPower", value);
                this.OnPropertyChanged("MaximumPower");
            }
        }

        private float ratedGridPower;
        public float RatedGridPower
        {
            get
            {
                return this.ratedGridPower;
            }
            set
            {
                this.ratedGridPower = value;
                if (writeEnabled == true)
                {
                    // Keeps MaximumPower fixed across a new rated power by recomputing
                    // MaxGridPower through its setter; this runs only when writeEnabled is true.
                    this.MaxGridPower = this.MaximumPower * 1000.0f / value;
                }
                this.UpdateObjectDictionary("RatedGridPower", value);
                this.OnPropertyChanged("RatedGridPower");
                this.OnPropertyChanged("MaximumPower");
            }
        }

        private float maximumPower;
        public float MaximumPower
        {
            get
            {
                return this.maximumPower;
            }
            set
            {
                if (writeEnabled == true)
                {
                    // Inverse of the MaxGridPower formula, passed through MaxGridPower's setter,
                    // which updates maximumPower, writes the drive and raises the notification.
                    this.MaxGridPower = value * 1000.0f / this.RatedGridPower;
                }
            }
        }

        private UInt16 busReferenceMargin;
        public UInt16 BusReferenceMargin
        {
            get
            {
                return this.busReferenceMargin;
            }
            set
            {
                this.busReferenceMargin = value;
                this.UpdateObjectDictionary("BusReferenceMargin", value);
                this.OnPropertyChanged("BusReferenceMargin");
            }
        }

        private BusReferenceTypeEnum busReferenceTypeDisplay;
        public BusReferenceTypeEnum BusReferenceTypeDisplay
        {
            get
            {
                return this.busReferenceTypeDisplay;
            }
            set
            {
                this.busReferenceTypeDisplay = value;
                this.OnPropertyChanged("BusReferenceTypeDisplay");
                // Ends the recursion with BusReferenceAuto, whose setter sets this property back.
                if (this.BusReferenceAuto != (byte)this.busReferenceTypeDisplay)
                {
                    this.BusReferenceAuto = (byte)this.busReferenceTypeDisplay;
                }
            }
        }

        private byte busReferenceAuto;
        public byte BusReferenceAuto
        {
            get
            {
                return this.busReferenceAuto;
            }
            set
            {
                this.busReferenceAuto = value;
                this.UpdateObjectDictionary("BusReferenceAuto", value);
                this.OnPropertyChanged("BusReferenceAuto");

                // Only 1 means automatic and shows the margin field; any other byte means fixed
                // and hides it.
                if (this.busReferenceAuto == 1)
                {
                    this.VdcMarginIsVisible = true;
                    this.BusReferenceTypeDisplay = BusReferenceTypeEnum.AUTO;
                }
                else
                {
                    this.VdcMarginIsVisible = false;
                    this.BusReferenceTypeDisplay = BusReferenceTypeEnum.FIXED;
                }
            }
        }

        private bool vdcMarginIsVisible;
        public bool VdcMarginIsVisible
        {
            get
            {
                return vdcMarginIsVisible;
            }
            set
            {
                vdcMarginIsVisible = value;
                OnPropertyChanged("VdcMarginIsVisible");
            }
        }

        public bool IsBusReferenceCombobox
        {
            get
            {
                // False only for software major version 6 when IsWindGridVersion is true;
                // BusReference's setter checks this before syncing the enum.
                if (Axis.SWVersion.MajorVersion == 6 && IsWindGridVersion == true)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsRateLimitVisible
        {
            get
            {
                // True when the drive's object dictionary contains Vdc_ref_rate_limit, the object
                // that BusReferenceRateLimit is bound to.
                return null != this.Axis.OD.findObject("Vdc_ref_rate_limit");
            }
        }

        public BusControlPecosViewModel(DriveAxis axis) : base(axis)
        {
            this.ViewModelName = UIStrings.ViewModelBusControl;

            if (ActiveViewModel != null)
            {
                this.ActiveViewModel.ReloadViewSync();
            }
            AddProperty("KP", "Vdc_Kp");
            AddProperty("KI", "Vdc_Ki");
            AddProperty("BusReference", "Vdc_ref");

            // Rated current is bound to gridRatedCurrent only for the wind-grid version at
            // revision 5 or later or with that object in its dictionary, and to motorRatedCurrent
            // otherwise; maxCurrent always backs MaximumCurrentCiA402.
            if (IsWindGridVersion && (axis.SWVersion.Revision >= 5 || ObjectExists("gridRatedCurrent")))
            {
                AddProperty("RatedCurrent", "gridRatedCurrent");
            }
            else
            {
                AddProperty("RatedCurrent", "motorRatedCurrent");
            }
            AddProperty("MaximumCurrentCiA402", "maxCurrent");
            
            AddProperty("BusReferenceRateLimit", "Vdc_ref_rate_limit");
            AddProperty("BusReferenceAuto", "Vdc_ref_auto_enable");
            AddProperty("BusReferenceMargin", "Vdc_ref_margin");
        }
        
        /// <summary>
        /// This view model refreshes first, then the active child if one is set; ReloadViewSync
        /// below follows the same order.
        /// </summary>
        public override void RefreshContent()
        {
            base.RefreshContent();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.RefreshContent();
            }
        }

        public override void ReloadViewSync()
        {
            base.ReloadViewSync();

            if (ActiveViewModel != null)
            {
                ActiveViewModel.ReloadViewSync();
            }
        }
    }
}
