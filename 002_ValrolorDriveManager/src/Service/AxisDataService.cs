using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.IO.CANopen;
using System.Collections;
using log4net;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// <b>Description</b> <br/>
    /// Class named <b>AxisDataService</b>, inherited from the interface <b>IAxisDataService</b>. Not to be confused with the DriveAxisDataService class. 
    /// It reads and writes the objects of the assigned axis through its CANopen handler.
    /// </summary>
    /// 
    public class AxisDataService : IAxisDataService
    {
        private DriveAxis axis;

        public ILog Log
        {
            get { return axis.LogAxis; }
        }
        void IAxisDataService.SetAxisName(string name)
        {
            axis.AxisName = name;
        }

        ODEntry IAxisDataService.GetODEntry(string object_ID)
        {
            return axis.OD.findObject(object_ID);
        }

        ODEntry IAxisDataService.GetODEntry(UInt16 index, byte subIndex)
        {
            return axis.OD.findObject(index, subIndex);
        }

        /// <summary>
        /// <b>Description</b> <br/>
        /// 
        /// This method implements the <b>Upload</b> method of the interface <b>IAxisDataService</b>. In practice, it sends to the CANOpen layer a SDO message
        /// to upload the given object from the device
        /// 
        /// <br/> <br/>
        /// <b>Parameter</b> <br/>
        /// <b><i>entry</i></b> parameter representing the object to upload
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// the result code of the upload, 0 when offline.
        /// </summary>
        int IAxisDataService.Upload(ODEntry entry)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            Log.Debug(UIStrings.AxisDataServiceUploadObject + ": " + entry.ID);
            if (App.IsOffline)
                return 0;
            return axis.Handler.SDOUpload(entry);
        }

        /// <summary>
        /// <b>Description</b> <br/>
        /// 
        /// This method implements the <b>Read</b> method of the interface <b>IAxisDataService</b>. In practice it gets the value of an object
        /// 
        /// <br/> <br/>
        /// <b>Parameter</b> <br/>
        /// <b><i>object_ID</i></b> parameter representing the identifier of the object to extract from the Object Dictionary
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// the value of the object, or null if it is not found
        /// </summary>
        object IAxisDataService.Read(string object_ID)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {
                Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return null;
            }
            return entry.getValue();
        }

        /// <summary>
        /// <b>Description</b> <br/>
        /// 
        /// This method to implements the <b>ReadUpdated</b> method of the interface <b>IAxisDataService</b>. In practice, it sends to the CANOpen layer a SDO message
        /// to upload the object from the device. After having updated the value, it returns
        /// the new value through the ODEntry.getValue() method.
        /// 
        /// <br/> <br/>
        /// <b>Parameter</b> <br/>
        /// 
        /// <b><i>object_ID</i></b> parameter representing the identifier of the object to upload
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// the value of the object, or null if it is not found
        /// </summary>
        object IAxisDataService.ReadUpdated(string object_ID)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            Log.Debug(UIStrings.AxisDataServiceReadUpdatedServiceIsCalled);
            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {
                Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return null;
            }
            int ret = 0;
            if (!App.IsOffline)
                ret = axis.Handler.SDOUpload(entry);

            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceUploadObjectConfirmed);
                    break;
                case (int)CANreturn.aborted:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceUploadObjectAborted);
                    break;
                case (int)CANreturn.timedOut:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceUploadObjectTimedOut);
                    break;
                case (int)CANreturn.generalError:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceUploadObjectGeneralError);
                    break;
                case (int)CANreturn.offline:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceUploadObjectOffline);
                    break;
                case (int)CANreturn.transmitQueueFull:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceUploadObjectTransmitError);
                    break;
            }
            return entry.getValue();
        }
        /// <summary>
        /// <b>Description</b> <br/>
        ///
        /// This method implements the <b>EraseParams</b> method of the interface <b>IAxisDataService</b>. In practice, it sends to the CANOpen layer a SDO message
        /// in order to restore the default parameters settings from the device
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value representing if the default parameters configuration is set from the device
        /// </summary>
        bool IAxisDataService.EraseParams() 
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            string object_ID = "stopar[0]";          
            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {
                Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return false;
            }
            axis.Handler.Timeout = 15000;
            int ret = axis.Handler.SDODownload(entry, 1953261156u);
            axis.Handler.Timeout = 1500;
            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    //The download has been set for this device
                    return false;
                case (int)CANreturn.aborted:
                case (int)CANreturn.timedOut:
                    //If I don't have any feedback, I wait until I reload the parameters back
                    Thread.Sleep(500);
                    return true;
                case (int)CANreturn.generalError:
                    //General Error, so the device has not been set
                    return false;
                case (int)CANreturn.offline:
                    //The can line is off, so the device has not been set
                    return false;
                case (int)CANreturn.transmitQueueFull:
                    //can Queue is full, so the device has not been set
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// <b>Description</b> <br/>
        ///
        /// This method implements the <b>StoreParams</b> method of the interface <b>IAxisDataService</b>. In practice, it sends to the CANOpen layer a SDO message
        /// in order to store the configuration in the device
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value representing if the configuration is stored from the device
        /// </summary>
        bool IAxisDataService.StoreParams()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            string object_ID = "stopar[0]";
            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {
                Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return false;
            }
            axis.Handler.Timeout = 15000;
            int ret = axis.Handler.SDODownload(entry, 1702257011u);
            axis.Handler.Timeout = 1500;
            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectConfirmed);
                    return true;
                case (int)CANreturn.aborted:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectAborted);
                    return false;
                case (int)CANreturn.timedOut:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTimedOut);
                    return false;
                case (int)CANreturn.generalError:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectGeneralError);
                    return false;
                case (int)CANreturn.offline:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectOffline);
                    return true;
                case (int)CANreturn.transmitQueueFull:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTransmitError);
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// <b>Description</b> <br/>
        ///
        /// This method implements the <b>ResetDevice</b> method of the interface <b>IAxisDataService</b>. In practice, it sends to the CANOpen layer a SDO message
        /// in order to reset the device
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value representing if the device has been reset
        /// </summary>
        bool IAxisDataService.ResetDevice() 
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;
            Thread.Sleep(500);
            ODEntry entry = axis.OD.findObject("devrst");
            if (entry == null)
            {
                Log.Warn(entry + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return false;
            }
            axis.Handler.Timeout = 6000;
            int ret = axis.Handler.SDODownload(entry, (byte)1);
            axis.Handler.Timeout = 1500;
            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    //The download has been set for this device
                    return false;
                case (int)CANreturn.aborted:
                case (int)CANreturn.timedOut:
                    //If I don't have any feedback, I wait until I reload the parameters back
                    Thread.Sleep(500);
                    return true;
                case (int)CANreturn.generalError:
                    //General Error, so the device has not been set
                    return false;
                case (int)CANreturn.offline:
                    //The can line is off, so the device has not been set
                    return false;
                case (int)CANreturn.transmitQueueFull:
                    //can Queue is full, so the device has not been set
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// <b>Description</b> <br/>
        ///
        /// This method implements the <b>ReloadConfiguration</b> method of the interface <b>IAxisDataService</b>. In practice, it sends to the CANOpen layer a SDO message
        /// in order to make the device reload its configuration
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value representing if the configuration has been reloaded
        /// </summary>
        bool IAxisDataService.ReloadConfiguration()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            ODEntry entry = axis.OD.findObject("relcnf");
            if (entry == null)
            {
                Log.Warn(entry + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return false;
            }
            axis.Handler.Timeout = 5000;
            int ret = axis.Handler.SDODownload(entry, (byte)1);
            axis.Handler.Timeout = 1500;
            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    //The download has been set for this device
                    return true;
                case (int)CANreturn.aborted:
                    //The Reload Configuration was aborted
                    return false;
                case (int)CANreturn.timedOut:
                    //The Reload Configuration timed out
                    return false;
                case (int)CANreturn.generalError:
                    //General Error, so the device has not been set
                    return false;
                case (int)CANreturn.offline:
                    //The can line is off, so the device has not been set
                    return false;
                case (int)CANreturn.transmitQueueFull:
                    //can Queue is full, so the device has not been set
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// <b>Description</b> <br/>
        /// 
        /// Same as <b>Write</b>, but logs only at debug level. In practice,
        ///  it sends to the CANOpen layer a SDO message containing the value of the object we want 
        ///  to write to the device.
        /// 
        /// <br/> <br/>
        /// <b>Parameter</b> <br/>
        /// 
        /// <b><i>object_ID</i></b> parameter representing the identifier of the object to write
        /// 
        /// <br/>
        /// <b><i>value</i></b> parameter representing the value to write
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value depending on whether the value is successfully written or not.
        /// </summary>
        public bool SilentWrite(string object_ID, object value)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {
                Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return false;
            }
            int ret = 0;
            if (App.IsOffline)
                entry.setValue(value);
            else
                ret = axis.Handler.SDODownload(entry, value);

            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectConfirmed);
                    return true;
                case (int)CANreturn.aborted:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectAborted);
                    return false;
                case (int)CANreturn.timedOut:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTimedOut);
                    return false;
                case (int)CANreturn.generalError:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectGeneralError);
                    return false;
                case (int)CANreturn.offline:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectOffline);
                    return true;
                case (int)CANreturn.transmitQueueFull:
                    Log.Debug(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTransmitError);
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// <b>Description</b> <br/>
        /// 
        /// This method implements the <b>Write</b> method of the interface <b>IAxisDataService</b>. In practice,
        ///  it sends to the CANOpen layer a SDO message containing the value of the object we want 
        ///  to write to the device.
        /// 
        /// <br/> <br/>
        /// <b>Parameter</b> <br/>
        /// 
        /// <b><i>object_ID</i></b> parameter representing the identifier of the object to write
        /// 
        /// <br/>
        /// <b><i>value</i></b> parameter representing the value to write
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value depending on whether the value is successfully written or not.
        /// </summary>
        public bool Write(string object_ID, object value)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;

            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {    
                Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceObjectNotFound);
                return false;
            }
            int ret = 0;
            if (App.IsOffline)
                entry.setValue(value);
            else
                ret = axis.Handler.SDODownload(entry, value);

            switch (ret)
            {
                case (int)CANreturn.confirmed:
                    Log.Info(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectConfirmed);
                    return true;
                case (int)CANreturn.aborted:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectAborted);
                    return false;
                case (int)CANreturn.timedOut:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTimedOut);
                    return false;
                case (int)CANreturn.generalError:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectGeneralError);
                    return false;
                case (int)CANreturn.offline:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectOffline);
                    return true;
                case (int)CANreturn.transmitQueueFull:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTransmitError);
                    return false;
                default:
                    Log.Warn(object_ID + ": " + UIStrings.AxisDataServiceDownloadObjectTransmitError);
                    return false;
            }
        }

        public bool IsValidValue(string object_ID, object value)
        {
            string errorMsg = null;
            return IsValidValue(object_ID, value, out errorMsg);
        }

        /// <summary>
        /// <b>Description</b> <br/>
        /// 
        /// This method implements the <b>IsValidValue</b> method of the interface <b>IAxisDataService</b>. In practice, it try to find the object in the object
        /// dictionary. If it found the object it checks the type and the limits of the value
        /// 
        /// <br/> <br/>
        /// <b>Parameter</b> <br/>
        /// <b><i>object_ID</i></b> parameter representing the identifier of the object
        /// 
        /// <br/>
        /// <b><i>value</i></b> parameter representing the value to check
        /// 
        /// <br/> <br/>
        /// <b>Returns</b> <br/>
        /// 
        /// a boolean value.
        /// </summary>
        public bool IsValidValue(string object_ID, object value, out string errorMsg)
        {

            System.Threading.Thread.CurrentThread.CurrentUICulture = Valrolor.DriveManager.Properties.Settings.Default.ApplicationCulture;
            errorMsg = null;

            ODEntry entry = axis.OD.findObject(object_ID);
            if (entry == null)
            {
                errorMsg = UIStrings.AxisDataServiceObjectNotFound;
                return false;
            }
            Type entryValueType = entry.getValueType();
            if (entryValueType != value.GetType())
            {
                errorMsg = UIStrings.AxisDataServiceInvalidType;
                return false;
            }

            //Compare limits for Single value objects
            if (entryValueType == typeof(Single))
            {
                float lowLimitF = (float)entry.LowLimit;
                float hiLimitF = (float)entry.HiLimit;
                if ((float)value < lowLimitF)
                {
                    errorMsg = UIStrings.AxisDataServiceValueCantBeLessThan + " " + lowLimitF.ToString();
                    return false;
                }
                if ((float)value > hiLimitF)
                {
                    errorMsg = UIStrings.AxisDataServiceValueCantBeGreaterThan + " " + hiLimitF.ToString();
                    return false;
                }
            }
            //Compare limits for Int32 values
            else if (entryValueType == typeof(Int32))
            {
                Int32 lowLimit = (Int32)entry.LowLimit;
                Int32 hiLimit = (Int32)entry.HiLimit;
                if ((Int32)value < lowLimit)
                {
                    errorMsg = UIStrings.AxisDataServiceValueCantBeLessThan + " " + lowLimit.ToString();
                    return false;
                }
                if ((Int32)value > hiLimit)
                {
                    errorMsg = UIStrings.AxisDataServiceValueCantBeGreaterThan + " " + hiLimit.ToString();
                    return false;
                }
            }

            if (object_ID.Equals("motorPoles"))
            {
                UInt16 val = (UInt16)value;
                if (val >= 2 && val <= 48 && val % 2 != 0)
                {
                    errorMsg = UIStrings.AxisDataServiceInsertEvenNumber;
                    return false;
                }
                else if (val >= 2 && val <= 48 && val % 2 == 0)
                {
                    errorMsg = null;
                    return true;
                }
                else if (val > 48 || val < 2)
                { 
                    errorMsg =  UIStrings.AxisDataServiceInsertNumberBetween2And48;
                    return false; 
                }
            }

            if (object_ID.Equals("digitalInputFilter"))
            {
                ushort val = (UInt16)value;
                if (val < 0 || val > 2000)
                {
                    errorMsg = UIStrings.AxisDataServiceInsertNumberCorrectForDigitalInputFilter;
                    return false;
                }
            }

            if (object_ID.Equals("igbtI2TNominalLimit"))
            {
                ushort val = (UInt16)value;
                ushort max = (UInt16)(((float)axis.AxisCurrentSize.PeakCurrent / (float)axis.AxisCurrentSize.NominalCurrent) * 100f);
                if (val > max)
                {
                    errorMsg = UIStrings.AxisDataServiceValueCantBeGreaterThan + " " + max.ToString();
                    return false;
                }
            }
            if (object_ID.Equals("igbtI2TThreshold"))
            {
                ushort val = (UInt16)value;
                ushort max = (UInt16)100;
                if (val > max)
                {
                    errorMsg = UIStrings.AxisDataServiceValueCantBeGreaterThan + " " + max.ToString();
                    return false;
                }
            }
            return true;
        }

        DriveAxis IAxisDataService.Axis
        {
            get
            {
                return axis;
            }
            set
            {
                axis = value;
            }
        }
    }
}
