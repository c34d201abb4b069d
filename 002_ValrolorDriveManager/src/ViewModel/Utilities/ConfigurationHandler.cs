/*
 * Moves drive parameters between XML files and the axis object dictionary in both directions.
 * LoadParameters reads every Param element from the file at FilePath and writes it to the axis
 * through the axis data service, with cnfmod set to 1 around the writes and special handling for
 * maxCurrent, transducer structures and sensor-type entries. It runs as the Method delegate the
 * constructor installs, and it leaves any current warning in Message, MessageTitle and Image. The
 * static Save methods go the other way: they read each drive entry and serialise it as a Param or
 * InitCmd element, pass the drvtrdstc transducer words through generateFileValue, and insert
 * drvtrdnum/drvtrdtyp interface commands. Finally they move selected entries behind fixed anchor
 * entries, so that a load, which writes in file order, meets them in that order.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using Valrolor.IO.CANopen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml;
using log4net;
using Valrolor.Parser;
using Valrolor.DriveManager.Resources;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    /// <summary>
    /// Holds the load as a TransferFiles wait-dialog job; the export methods are static, use only
    /// the service passed to them, and need no instance.
    /// </summary>
    internal class ConfigurationHandler : WaitDialogViewModel
    {
        /// <summary>
        /// One shared logger; LoadParameters uses it for parameter IDs that the dictionary lacks
        /// and for writes the drive refused.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("ConfigurationTool");
        /// <summary>
        /// The field is static, so all instances share it and each new handler overwrites it; each
        /// instance copies the current delegate into its own Method at construction.
        /// </summary>
        private static WaitDialogMethod confingParams;
        private IAxisDataService axisDataService;

        /// <summary>
        /// The axis passed here becomes the Axis of the resolved data service, so every read and
        /// write in LoadParameters targets that axis.
        /// </summary>
        public ConfigurationHandler(DriveAxis axis) : base(DialogTypeEnum.TransferFiles)
        {
            // The delegate always reports true once LoadParameters returns; refused writes are
            // only logged, and an exception escapes instead of returning false.
            confingParams = () =>
            {
                LoadParameters();
                return true;
            };
            Method = confingParams;

            axisDataService = ServiceLocator.Resolve<IAxisDataService>();
            axisDataService.Axis = axis;
            // Empty texts and MessageBoxImage.None mean "nothing to report"; only the
            // rated-current check in LoadParameters changes these three values.
            Message = string.Empty;
            MessageTitle = string.Empty;
            Image = MessageBoxImage.None;

        }

        /// <summary>
        /// The owner of this hanlder.
        /// </summary>
        public AbstractViewModel Owner { get; set; }

        /// <summary>
        /// Gets or sets the path of the file.
        /// </summary>
        /// <value>The path of the file.</value>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the message title.
        /// </summary>
        /// <value>The message title.</value>
        public string MessageTitle { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public MessageBoxImage Image { get; set; }

       /// <summary>
        /// Loads file
        /// </summary>
        public void LoadParameters()
        {

            // FilePath must be set before the call; XmlDocument.Load throws on a missing or
            // malformed file, and this happens before anything is written to the drive.
            var xmlDoc = new XmlDocument();
            //loads into xml
            xmlDoc.Load(FilePath);
            // The firmware string read from mansfwver selects the special cases below by
            // substring; the cast needs the entry to exist and to hold a string.
            var firmwareVersion = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            // specialLoad becomes true for dm2020 with 2.0.7 or 2.0.8, and for di2020 or dr2020
            // with 1.0.0, 1.0.1 or 1.0.2; for example, a string containing dr2020 and 1.0.1
            // enables it.
            var specialLoad = false;
            if (firmwareVersion.Contains("dm2020"))
            {
                if (firmwareVersion.Contains("2.0.7") || firmwareVersion.Contains("2.0.8"))
                    specialLoad = true;
            }
            if (firmwareVersion.Contains("di2020"))
            {
                if (firmwareVersion.Contains("1.0.0") || firmwareVersion.Contains("1.0.1") ||
                    firmwareVersion.Contains("1.0.2"))
                    specialLoad = true;
            }
            if (firmwareVersion.Contains("dr2020"))
            {
                if (firmwareVersion.Contains("1.0.0") || firmwareVersion.Contains("1.0.1") ||
                    firmwareVersion.Contains("1.0.2"))
                    specialLoad = true;
            }

            // errors gathers the IDs whose write failed, for one log pass at the end. drvtrdstcEntry holds
            // the offline drvtrdstc entry and fileMaxCurrent the file's maxCurrent; both carry values from
            // one Param to later ones.
            var errors = new List<string>();
            ODEntry drvtrdstcEntry = null;
            ODEntry fileMaxCurrent = null;


            // When the dictionary has cnfmod, it is set to 1 before the first parameter write and
            // back to 0 after the loop, so all writes happen inside that bracket. An exception in
            // the loop still resets it to 0.
            var cnfMode = axisDataService.GetODEntry("cnfmod");
            if (cnfMode != null)
            {
               axisDataService.Write("cnfmod", (byte)1);
            }

            // sensorType remembers the file's motorSensorType, so that Cap_th[1] and
            // sensorTemperatureFault can restore it after Res_th[0] has forced it to 0. It is
            // still 0 if motorSensorType comes later in the file than those entries.
            ushort sensorType = 0;
            // Params are handled strictly in file order, which is why the Save methods reorder
            // their output; GetElementsByTagName finds Param elements at any depth of the
            // document.
            try
            {
            foreach (XmlElement param in xmlDoc.GetElementsByTagName("Param"))
            {
                
                // get each parameter's ID and value
                var id = param.GetAttribute("ID");
                var value = param.GetAttribute("value");

                //compares to the module's od 
                var odEntry = axisDataService.GetODEntry(id);
                // An ID that is absent from this drive's dictionary is logged and skipped, so a
                // file from a differently equipped drive loads in part instead of failing.
                if (odEntry == null)
                {
                    log.Error("Parameter \"" + id + "\" not found");
                    continue;
                }

                //clones object
                var objectToWrite = (ODEntry)odEntry.Clone();

                // These two IDs are never loaded; the export methods also leave them out.
                if (objectToWrite.ID.Equals("analog_out3_offset") ||
                    objectToWrite.ID.Equals("analog_out3_gain"))
                    continue;

                // The drive first receives maxCurrent as 1000, while the file's value waits in
                // fileMaxCurrent; the real value is written only after motorRatedCurrent or gridRatedCurrent
                // passes the limit check below.
                if (objectToWrite.ID.Equals("maxCurrent"))
                {
                    fileMaxCurrent = (ODEntry)odEntry.Clone();
                    fileMaxCurrent.setStringValue(value);
                    value = "1000";
                }
                // With specialLoad, names longer than 10 characters are cut: a 14-character
                // motorName keeps its first 10. The cut text also stays in value, so the general
                // setStringValue further down parses the same 10 characters.
                if (specialLoad)
                {
                    //Read MotorName and AxisName strings as null terminated and force 10 chars
                    if (objectToWrite.ID.Equals("motorName") ||
                        objectToWrite.ID.Equals("axisName"))
                    {
                        if (value.Length > 10)
                            value = value.Substring(0, 10);

                        objectToWrite.setStringValue(value);
                    }
                }
                // The local motorSensorType is set to 0 before Res_th[0] is parsed; the value from
                // the file is restored later by Cap_th[1] on ds2020 firmware or by
                // sensorTemperatureFault.
                if (objectToWrite.ID.Equals("Res_th[0]"))
                {
                    axisDataService.Axis.OD.findObject("motorSensorType").setValue(0);
                    objectToWrite.setStringValue(value);
                }
                if (objectToWrite.ID.Equals("motorSensorType"))
                {
                    // Convert.ToUInt16 throws on text that is not a whole number from 0 to 65535,
                    // and that ends the whole load; cnfmod is then reset to 0.
                    sensorType = Convert.ToUInt16(value);
                }
                if (objectToWrite.ID.Equals("Cap_th[1]") && firmwareVersion.Contains("ds2020"))
                {
                    objectToWrite.setStringValue(value);
                    axisDataService.Axis.OD.findObject("motorSensorType").setValue(sensorType);
                }
                if (objectToWrite.ID.Equals("sensorTemperatureFault"))
                {
                    objectToWrite.setStringValue(value);
                    axisDataService.Axis.OD.findObject("motorSensorType").setValue(sensorType);
                }
                // ReadUpdated refreshes odEntry from the drive first. The file's words are then
                // parsed into the clone, and words 100 to 103 are copied back from the refreshed
                // array, so the file never sets those four words.
                if (objectToWrite.ID.Equals("drvtrdstc"))
                {
                    axisDataService.ReadUpdated(id);
                    //Continue copy to preserve devie sensor supply
                    objectToWrite.setStringValue(value);

                    // Both casts require drvtrdstc to be a ushort array, and the indexing needs at
                    // least 104 words.
                    var currentValue = (ushort[])odEntry.getValue();
                    var toWrite = (ushort[])objectToWrite.getValue();
                    toWrite[100] = currentValue[100];
                    toWrite[101] = currentValue[101];
                    toWrite[102] = currentValue[102];
                    toWrite[103] = currentValue[103];
                    // A longer array holds further 104-word blocks. For firmware other than
                    // ds2020, dr2020 and di2020, the same four offsets of the second and third
                    // blocks (204-207 and 308-311) are also kept from the drive, which needs at
                    // least 312 words.
                    if (toWrite.Length > 104 && !firmwareVersion.Contains("ds2020") &&
                        !firmwareVersion.Contains("dr2020") && !firmwareVersion.Contains("di2020"))
                    {
                        toWrite[204] = currentValue[204];
                        toWrite[205] = currentValue[205];
                        toWrite[206] = currentValue[206];
                        toWrite[207] = currentValue[207];
                        if (toWrite.Length > 208)
                        {
                            toWrite[308] = currentValue[308];
                            toWrite[309] = currentValue[309];
                            toWrite[310] = currentValue[310];
                            toWrite[311] = currentValue[311];
                        }
                    }
                }
                else
                {
                    objectToWrite.setStringValue(value);
                }

                // Transducer and sensor entries get a 10000 timeout on the handler for their
                // write, and the timeout goes back to 1500 after the write; an exception in
                // between leaves 10000 in place.
                if (objectToWrite.ID.Contains("drvtrdstc") || objectToWrite.ID.Equals("drvtrdtyp") || objectToWrite.ID.Contains("Res_th")
                        || objectToWrite.ID.Contains("Cap_th") || objectToWrite.ID.Equals("motorSensorType"))
                {
                    axisDataService.Axis.Handler.Timeout = 10000;
                }

                // Offline, nothing is sent to a drive: values go straight into the dictionary
                // entries, and errors stays empty.
                if (App.IsOffline)
                {
                    // drvtrdstcEntry keeps the dictionary's drvtrdstc entry for later Params whose note reads
                    // Set Interface 1 or 2; those patch word 104 or 208, the first word of the
                    // second or third 104-word block.
                    if (objectToWrite.ID.Equals("drvtrdstc"))
                        drvtrdstcEntry = odEntry;
                    // The value passes through sbyte and then ushort, so a drvtrdtyp of 5 is
                    // stored as 5 and one of -1 as 65535. The patch needs a drvtrdstc Param
                    // earlier in the file; the exports insert such pairs after the drvtrdstc
                    // Param.
                    if (param.GetAttribute("note").Equals("Set Interface 1"))
                        ((ushort[])drvtrdstcEntry.getValue())[100 + 4] = (ushort)(sbyte)objectToWrite.getValue();
                    else if (param.GetAttribute("note").Equals("Set Interface 2"))
                        ((ushort[])drvtrdstcEntry.getValue())[100 + 4 + 104] = (ushort)(sbyte)objectToWrite.getValue();
                    else
                        odEntry.setValue(objectToWrite.getValue());
                }
                else
                {
                    // Online, drvtrdnum is never written for the DS2020, DR2020, DI2020, DE2020
                    // and PUMP_DS configurations; the continue also skips the timeout restore,
                    // which drvtrdnum never raised.
                    if (objectToWrite.ID.Equals("drvtrdnum")
                        && (axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
                        axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
                        axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
                        axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020 ||
                        axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS))
                    {
                        continue;
                    }
                    else
                    {
                        // A false return records the ID and moves on; the remaining Params are
                        // still written.
                        if (!axisDataService.Write(id, objectToWrite.getValue()))
                        {
                            errors.Add(objectToWrite.ID);
                        }
                        else if ((objectToWrite.ID.Equals("motorRatedCurrent") ||
                            objectToWrite.ID.Equals("gridRatedCurrent")) && fileMaxCurrent != null)
                        {
                            // The limit scales the drive peak current by the rated current. With
                            // driveCurrentPeak 10 and ratedCurrent 5000: 10/√2 = 7.071…, rounded to 7.07,
                            // divided by 5 gives 1.414, times 1000 gives 1414. A file maxCurrent
                            // of 2000 exceeds this; 1200 does not.
                            var ratedCurrent = (uint)objectToWrite.getValue();
                            // The result of ReadUpdated is unboxed as float, so driveCurrentPeak
                            // must hold a float value.
                            var driveMax = axisDataService.ReadUpdated("driveCurrentPeak");
                            double max = (float)driveMax;
                            max /= Math.Sqrt(2);
                            max = Math.Round(max, 2);
                            max /= (ratedCurrent / (double)1000);
                            max *= 1000;
                            // fileMaxCurrent is the maxCurrent captured earlier, so maxCurrent has to come
                            // before the rated-current entries in the file; the unboxing needs a
                            // 16-bit unsigned value.
                            var motorMax = (ushort)fileMaxCurrent.getValue();
                           
                            var msVer= new SoftwareVersion(1, 0, 6);
                            // Above the limit, the listed configurations and V1_45_ND drives at
                            // software 1.0.6 or later still get the file's maxCurrent, with a
                            // warning; all others keep 1000 and get an error text. Within the
                            // limit, the value is written without a message.
                            if (motorMax > max)
                            {
                                if (axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
                                    axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
                                    axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
                                    axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS ||
                                    
                                    ((axisDataService.Axis.DriveVersion == Model.DriveVersionEnum.V1_45_ND && axisDataService.Axis.SWVersion >= msVer) ))
                                {
                                    Message =
                                   Resources.UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent;
                                    MessageTitle = UIStrings.dlgWarning;
                                    Image = MessageBoxImage.Exclamation;
                                    axisDataService.Write(fileMaxCurrent.ID, fileMaxCurrent.getValue());

                                }
                                else
                                {
                                    // On this path maxCurrent stays at the 1000 written earlier,
                                    // and the error text stays for the caller to show.
                                    Message =
                                        UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106;
                                    MessageTitle = UIStrings.DlgError;
                                    Image = MessageBoxImage.Hand;
                                }
                            }
                            else
                            {
                                axisDataService.Write(fileMaxCurrent.ID, fileMaxCurrent.getValue());
                            }
                        }
                    }
                }
                // This uses the same ID test as the raise above, so exactly those writes run with
                // the longer timeout.
                if (objectToWrite.ID.Contains("drvtrdstc") || objectToWrite.ID.Equals("drvtrdtyp") || objectToWrite.ID.Contains("Res_th")
                    || objectToWrite.ID.Contains("Cap_th") || objectToWrite.ID.Equals("motorSensorType"))
                {
                  axisDataService.Axis.Handler.Timeout = 1500;
                }
            }
            }
            finally
            {
            //set cnfmod to 0 if it exists
            if (cnfMode != null)
            {
              
                // cnfmod goes back to 0 after every Param has been handled, both online and
                // offline, or after an exception has ended the loop.
                axisDataService.Write("cnfmod", (byte)0);
               
            }
            }
            // The loop only logs; the caller is not told which IDs failed.
            foreach (var error in errors)
            {
                log.Error("Error downloading object : " + error);
            }

        }
        /// <summary>
        /// Builds a Configuration document with FirmwareVersion, DriveSize and one Param per
        /// factory entry. It walks the sorted object list and replaces an entry that has
        /// sub-entries by its sub-nodes. Entries rejected by UpdateAndAppendFactoryEntry come back
        /// as null and are left out.
        /// </summary>
        public static XmlDocument SaveFactory(IAxisDataService axisDataService)
        {
            var xmlDoc = new XmlDocument();
            var node = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(node);

            // Configuration
            var root = xmlDoc.CreateElement("Configuration");
            xmlDoc.AppendChild(root);

            // FirmwareVersion
            var firmwareVersion = xmlDoc.CreateElement("FirmwareVersion");
            var firmwareVersionId = xmlDoc.CreateAttribute("ID");
            // FirmwareVersion and DriveSize both need mansfwver and drvsizdsc in the dictionary,
            // each holding a string.
            firmwareVersionId.Value = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            firmwareVersion.Attributes.Append(firmwareVersionId);
            root.AppendChild(firmwareVersion);

            var driveSize = xmlDoc.CreateElement("DriveSize");
            var driveSizeId = xmlDoc.CreateAttribute("ID");
            driveSizeId.Value = (string)axisDataService.Axis.OD.findObject("drvsizdsc").getValue();
            driveSize.Attributes.Append(driveSizeId);
            root.AppendChild(driveSize);

            //Parameters
            var parameters = xmlDoc.CreateElement("Parameters");
            root.AppendChild(parameters);


            // Sort uses ODEntry's own comparison, so the Params follow that ordering and not the
            // order in which the dictionary lists them.
            var objectsList = axisDataService.Axis.OD.GetObjectList();
            //Sort List
            objectsList.Sort();
            foreach (var odEntry in objectsList)
            {
                // For an entry with sub-entries only its sub-nodes are exported, never the parent
                // entry itself.
                if (odEntry.hasSubEntries())
                {
                    foreach (var odSubEntry in odEntry.subNodes)
                    {
                        var update = UpdateAndAppendFactoryEntry(axisDataService, odSubEntry, xmlDoc);
                        if (update != null)
                            parameters.AppendChild(update);
                    }
                }
                else
                {
                    var update = UpdateAndAppendFactoryEntry(axisDataService, odEntry, xmlDoc);
                    if (update != null)
                        parameters.AppendChild(update);
                }
            }
            return xmlDoc;
        }
        /// <summary>
        /// Saves the configuration.
        /// </summary>
        /// <param name="axisDataService">The axis data service.</param>
        /// <returns>XmlDocument.</returns>
        public static XmlDocument SaveConfiguration(IAxisDataService axisDataService)
        {
            // Exports SETTING entries as Param elements with index, subindex and size, then
            // rewrites the transducer structure in one of two forms: a single drvtrdstc array
            // Param when drvtrdstc[0] is absent, or per-word drvtrdstc[n] Params otherwise. Both
            // forms get six interface-reset Params before the transducer Param. Five passes then
            // move chosen Params behind anchor Params so that a later load writes them in that
            // order.
            var driveVer = axisDataService.Axis.DriveVersion;
            var xmlDoc = new XmlDocument();
            var node = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(node);

            // Configuration
            var root = xmlDoc.CreateElement("Configuration");
            xmlDoc.AppendChild(root);

            // FirmwareVersion
            var firmwareVersion = xmlDoc.CreateElement("FirmwareVersion");
            var firmwareVersionId = xmlDoc.CreateAttribute("ID");
            firmwareVersionId.Value = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            firmwareVersion.Attributes.Append(firmwareVersionId);
            root.AppendChild(firmwareVersion);

            var driveSize = xmlDoc.CreateElement("DriveSize");
            var driveSizeId = xmlDoc.CreateAttribute("ID");
            driveSizeId.Value = (string)axisDataService.Axis.OD.findObject("drvsizdsc").getValue();
            driveSize.Attributes.Append(driveSizeId);
            root.AppendChild(driveSize);

            //Parameters
            var parameters = xmlDoc.CreateElement("Parameters");
            root.AppendChild(parameters);

            //Objects
            var objectsList = axisDataService.Axis.OD.GetObjectList();
            //Sort List
            objectsList.Sort();
            foreach (var odEntry in objectsList)
            {
                // The analog_out3 pair is excluded both as a whole entry and as a sub-entry, as it
                // is in LoadParameters.
                if (odEntry.ID.Equals("analog_out3_offset") ||
                    odEntry.ID.Equals("analog_out3_gain"))
                    continue;

                if (odEntry.hasSubEntries())
                {
                    foreach (var odSubEntry in odEntry.subNodes)
                    {
                        // The sub-entries for words 100-103, 204-207 and 308-311 are not exported;
                        // these are the same offsets that LoadParameters copies from the drive
                        // rather than from the file.
                        if ((odSubEntry.ID.Equals("analog_out3_offset")) ||
                            (odSubEntry.ID.Equals("analog_out3_gain"))
                            || odSubEntry.ID.Equals("drvtrdstc[100]") || odSubEntry.ID.Equals("drvtrdstc[101]")
                            || odSubEntry.ID.Equals("drvtrdstc[102]") || odSubEntry.ID.Equals("drvtrdstc[103]")
                            || odSubEntry.ID.Equals("drvtrdstc[204]") || odSubEntry.ID.Equals("drvtrdstc[205]")
                            || odSubEntry.ID.Equals("drvtrdstc[206]") || odSubEntry.ID.Equals("drvtrdstc[207]")
                            || odSubEntry.ID.Equals("drvtrdstc[308]") || odSubEntry.ID.Equals("drvtrdstc[309]")
                            || odSubEntry.ID.Equals("drvtrdstc[310]") || odSubEntry.ID.Equals("drvtrdstc[311]"))
                        {
                            //should skip
                        }
                        else
                        {
                            var update = UpdateAndAppendEntry(axisDataService, odSubEntry, xmlDoc);
                            if (update != null)
                                parameters.AppendChild(update);
                            
                        }

                    }
                }
                else
                {
                    var update = UpdateAndAppendEntry(axisDataService, odEntry, xmlDoc);
                    if (update != null)
                        parameters.AppendChild(update);
                }
            }

            

            // No drvtrdstc[0] entry means drvtrdstc is one array entry, exported as a single Param
            // with a comma-separated value.
            if (axisDataService.Axis.OD.findObject("drvtrdstc[0]") == null)
            {
                XmlNode transducerNode = null;
                // These placeholders stay at NO_TRANSDUCER when the array has 104 words or fewer,
                // or when no drvtrdstc Param was exported.
                var itf_2 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                var itf_3 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);



                var selectedTransducer = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
                {
                    if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                    {

                        // GetNamedItem("ID").Value requires every Param to carry an ID attribute;
                        // UpdateAndAppendEntry always writes one.
                        if (configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                        {
                            transducerNode = configParam;

                            var id = configParam.Attributes.GetNamedItem("ID").Value;
                            var value = configParam.Attributes.GetNamedItem("value").Value;
                            var drvtrdstcEntry = axisDataService.Axis.OD.findObject(id);
                            var fileEntry = (ODEntry)drvtrdstcEntry.Clone();
                            fileEntry.setStringValue(value);
                            // The Transducer objects are built from the dictionary's array, which
                            // UpdateAndAppendEntry refreshed from the drive moments earlier.
                            var drvtrdstc = (ushort[])drvtrdstcEntry.getValue();
                            selectedTransducer = new Transducer(drvtrdstc, 0);
                            string transducerValues;
                            // The Param value is replaced by the Transducer texts joined with ",
                            // ": one part for a 104-word array, three parts for a longer one.
                            if (drvtrdstc.Length > 104)
                            {
                                itf_2 = new Transducer(drvtrdstc, 1);
                                itf_3 = new Transducer(drvtrdstc, 2);
                                transducerValues = selectedTransducer.generateFileValue(driveVer) + ", " +
                                                   itf_2.generateFileValue(driveVer) + ", " +
                                                   itf_3.generateFileValue(driveVer);
                            }
                            else
                            {
                                transducerValues = selectedTransducer.generateFileValue(driveVer);
                            }
                            configParam.Attributes.GetNamedItem("value").Value = transducerValues;
                        }
                    }
                }
                // Three NO_TRANSDUCER entries numbered 0, 1 and 2 become six Params, drvtrdnum
                // then drvtrdtyp for each, inserted in that order before the drvtrdstc Param. If
                // no such Param exists, the ?. skips every insert.
                var config = new List<Transducer>();
                for (var j = 0; j < 3; j++)
                {
                    config.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
                }
                var interfaces = CreateTransducersSequence(xmlDoc, config);
                foreach (var xmlElement in interfaces)
                {
                    transducerNode?.ParentNode.InsertBefore(xmlElement, transducerNode);
                }

                var selectedList = new List<Transducer>();
                // An interface of one of the two encoder types tested gets its own
                // drvtrdnum/drvtrdtyp pair after drvtrdstc. Element 1 goes in first and element 0
                // then goes directly after the node, so the pair reads num, typ. Later pairs land
                // closer to the node: drvtrdstc, itf_3 pair, itf_2 pair, selected pair.
                if (selectedTransducer.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                    selectedTransducer.Type == TransucerTypeEnum.ENDAT22)
                {
                    selectedList.Add(selectedTransducer);
                    var selectedPair = CreateTransducersSequence(xmlDoc, selectedList);
                    transducerNode?.ParentNode.InsertAfter(selectedPair[1], transducerNode);
                    transducerNode?.ParentNode.InsertAfter(selectedPair[0], transducerNode);
                }
                var itf2List = new List<Transducer>();
                if (itf_2.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                    itf_2.Type == TransucerTypeEnum.ENDAT22)
                {
                    itf2List.Add(itf_2);
                    var itf2Pair = CreateTransducersSequence(xmlDoc, itf2List);
                    transducerNode?.ParentNode.InsertAfter(itf2Pair[1], transducerNode);
                    transducerNode?.ParentNode.InsertAfter(itf2Pair[0], transducerNode);
                }
                var itf3List = new List<Transducer>();
                if (itf_3.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                    itf_3.Type == TransucerTypeEnum.ENDAT22)
                {
                    itf3List.Add(itf_3);
                    var itf3Pair = CreateTransducersSequence(xmlDoc, itf3List);
                    transducerNode?.ParentNode.InsertAfter(itf3Pair[1], transducerNode);
                    transducerNode?.ParentNode.InsertAfter(itf3Pair[0], transducerNode);
                }
            }
            else //drvtrdstc exists
            {
                // drvtrdstc exists as per-word sub-entries. Up to 312 words are gathered, a word
                // with no entry stays 0, and each 104-word block goes through generateFileValue.
                var drvtrdstc_temp = new ushort[104];
                var drvtrdstc = new ushort[312];

                var filteredDrvtrdstc = new ushort[104];

                for (int i = 0; i < 312; i++)
                {
                    var id = "drvtrdstc[" + i + "]";
                    var tmpdrvtrdstc = axisDataService.Axis.OD.findObject(id);
                    if (tmpdrvtrdstc != null)
                    {
                        drvtrdstc[i] = (ushort)tmpdrvtrdstc.getValue();
                    }
                }

                var subDrvtr = new ushort[104];
                Array.Copy(drvtrdstc, 0, subDrvtr, 0, 104);
                drvtrdstc_temp = generateFileValue(subDrvtr); //Itf 1

                // Whether drvtrdstc[104] and drvtrdstc[208] exist decides whether filteredDrvtrdstc holds
                // one, two or three filtered blocks, that is 104, 208 or 312 words.
                if (axisDataService.Axis.OD.findObject("drvtrdstc[104]") != null)
                {
                    var subDrvtr2 = new ushort[104];
                    Array.Copy(drvtrdstc, 104, subDrvtr2, 0, 104);
                    var drvtrdstc_temp2 = generateFileValue(subDrvtr2); //Itf 2

                    if (axisDataService.Axis.OD.findObject("drvtrdstc[208]") != null)
                    {
                        var subDrvtr3 = new ushort[104];
                        Array.Copy(drvtrdstc, 208, subDrvtr3, 0, 104);
                        var drvtrdstc_temp3 = generateFileValue(subDrvtr3); //Itf 3

                        filteredDrvtrdstc = new ushort[312];
                        drvtrdstc_temp.CopyTo(filteredDrvtrdstc, 0);
                        drvtrdstc_temp2.CopyTo(filteredDrvtrdstc, drvtrdstc_temp.Length);
                        drvtrdstc_temp3.CopyTo(filteredDrvtrdstc, drvtrdstc_temp.Length + drvtrdstc_temp2.Length);
                    }
                    else
                    {
                        filteredDrvtrdstc = new ushort[208];
                        drvtrdstc_temp.CopyTo(filteredDrvtrdstc, 0);
                        drvtrdstc_temp2.CopyTo(filteredDrvtrdstc, drvtrdstc_temp.Length);
                    }
                }
                else
                {
                    filteredDrvtrdstc = new ushort[104];
                    drvtrdstc_temp.CopyTo(filteredDrvtrdstc, 0);
                }

                foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
                {
                    if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                    {
                        var id = configParam.Attributes.GetNamedItem("ID").Value;
                        // Split on the brackets turns "drvtrdstc[57]" into "drvtrdstc", "57" and
                        // "", so idParts[1] is the word number.
                        if (id.Contains("drvtrdstc["))
                        {
                            var idParts = id.Split('[', ']');
                            // Params for the reserved words are removed; any other word takes its
                            // filtered value. For example, word 5 of a RESOLVER block becomes 0,
                            // while words 0 to 3 keep the drive's values.
                            if (int.Parse(idParts[1]) >= 100 && int.Parse(idParts[1]) <= 103 ||
                                int.Parse(idParts[1]) >= 204 && int.Parse(idParts[1]) <= 207 ||
                                int.Parse(idParts[1]) >= 308 && int.Parse(idParts[1]) <= 311)
                            {
                                configParam.ParentNode.RemoveChild(configParam);
                            }
                            else
                            {
                                var val = filteredDrvtrdstc[int.Parse(idParts[1])];
                                configParam.Attributes.GetNamedItem("value").Value = val.ToString();
                            }
                        }
                    }
                }


                // The anchor is the last Param with ID drvtrdstc[0]; the six reset Params go in
                // before it.
                XmlNode transducerNode1 = null;
                foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
                {
                    if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                    {

                        if (configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc[0]"))
                        {
                            transducerNode1 = configParam;
                        }
                    }
                }

                var config = new List<Transducer>();
                for (var j = 0; j < 3; j++)
                {
                    config.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
                }
                var interfaces = CreateTransducersSequence(xmlDoc, config);
                foreach (var xmlElement in interfaces)
                {
                    transducerNode1?.ParentNode.InsertBefore(xmlElement, transducerNode1);
                }
            }

            //Reorder converted file by a post-import order
            XmlNode insertBefore = null;
            // Each reorder pass gathers the Params to move with AddFirst, which leaves them in
            // reverse document order, and keeps the last matching anchor. Inserting each one right
            // after the anchor restores document order: A then B gives the list B, A, which yields
            // anchor, B and then anchor, A, B.
            var paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    if (configParam.Attributes.GetNamedItem("ID").Value.Equals("sensorSelectionCode"))
                    {
                        // sensorSelectionCode moves behind the last drvtrdtyp Param or the last
                        // Param whose ID contains drvtrdstc.
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                        configParam.Attributes.GetNamedItem("ID").Value.Contains("drvtrdstc"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                // Without an anchor, the gathered Params stay where they were.
                if (insertBefore != null)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                    insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
                }
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    // The anchor is again the last drvtrd Param, so aux1 and aux2 land between it
                    // and the sensorSelectionCode moved by the previous pass: anchor,
                    // aux1_in_select, aux2_in_select, sensorSelectionCode.
                    if (configParam.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select") ||
                        configParam.Attributes.GetNamedItem("ID").Value.Equals("aux2_in_select"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                        configParam.Attributes.GetNamedItem("ID").Value.Contains("drvtrdstc"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                if (insertBefore != null)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                    insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
                }
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    // StartsWith moves every ID beginning with filterType to the place behind the
                    // last poleDump[6] Param.
                    if (configParam.Attributes.GetNamedItem("ID").Value.StartsWith("filterType"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("poleDump[6]"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                if (insertBefore != null)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                    insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
                }
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    // Here the gathered Params go before followingErrorWindow using InsertBefore,
                    // so the reversed list is not undone: feedA then feedB in the file end up as
                    // feedB, feedA, followingErrorWindow.
                    if (configParam.Attributes.GetNamedItem("ID").Value.StartsWith("feed"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("followingErrorWindow"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                if (insertBefore != null)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                    insertBefore.ParentNode.InsertBefore(xmlNode, insertBefore);
                }
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    // Both map-number prefixes move behind the last locpdtmap[15] Param.
                    if (configParam.Attributes.GetNamedItem("ID").Value.StartsWith("locpdrmapnum") ||
                        configParam.Attributes.GetNamedItem("ID").Value.StartsWith("locpdtmapnum"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("locpdtmap[15]"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }

            return xmlDoc;
        }
        /// <summary>
        /// Saves the configuration to a esi file
        /// </summary>
        /// <param name="axisDataService">The axis data service.</param>
        /// <returns>XmlDocument.</returns>
        public static XmlDocument SaveConfigurationEsiStyle(IAxisDataService axisDataService)
        {
            // Exports the same SETTING entries as InitCmd elements under
            // EtherCATMailbox/CoE/InitCmds, with Index and SubIndex in #x form and Data as
            // hexadecimal text from GetDataValue. When cnfmod exists, the list is framed by
            // commands that set it to 1 and then to 0, the same bracket LoadParameters uses. The
            // transducer rewriting and the reorder passes then work on Index and SubIndex text.
            var driveVer = axisDataService.Axis.DriveVersion;
            var xmlDoc = new XmlDocument();
            var node = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(node);

            // Configuration
            var mailboxRoot = xmlDoc.CreateElement("EtherCATMailbox");
            xmlDoc.AppendChild(mailboxRoot);

            // Parameters
            var coeRoot = xmlDoc.CreateElement("CoE");
            mailboxRoot.AppendChild(coeRoot);

            //InitCmds
            var root = xmlDoc.CreateElement("InitCmds");
            coeRoot.AppendChild(root);

            //Objects
            var objectsList = axisDataService.Axis.OD.GetObjectList();
            //Sort List
            objectsList.Sort();
            // The framing commands are built from the dictionary's cnfmod entry; WriteCnfMod gives
            // them the new value without changing the entry.
            var cnfmod = axisDataService.Axis.OD.findObject("cnfmod");
            if (cnfmod != null)
            {
                var cnfModeUpdate = WriteCnfMod(cnfmod, (byte)1, xmlDoc);
                if (cnfModeUpdate != null)
                    root.AppendChild(cnfModeUpdate);
            }
            //Update All Entries
            foreach (var odEntry in objectsList)
            {
                if (odEntry.ID.Equals("analog_out3_offset") ||
                    odEntry.ID.Equals("analog_out3_gain"))
                    continue;

                if (odEntry.hasSubEntries())
                {
                    foreach (var odSubEntry in odEntry.subNodes)
                    {
                        // Here the reserved drvtrdstc sub-entries are still exported; they are
                        // removed later, when the per-word Data is rewritten.
                        if ((odSubEntry.ID.Equals("analog_out3_offset")) ||
                            (odSubEntry.ID.Equals("analog_out3_gain")))
                        {
                            //should skip
                        }
                        else
                        {
                            var update = UpdateAndAppendEntryEsiStyle(axisDataService, odSubEntry, xmlDoc);
                            if (update != null)
                                root.AppendChild(update);

                        }

                    }
                }
                else
                {
                    var update = UpdateAndAppendEntryEsiStyle(axisDataService, odEntry, xmlDoc);
                    if (update != null)
                        root.AppendChild(update);
                }
            }

            if (cnfmod != null)
            {
                var cnfModeUpdate = WriteCnfMod(cnfmod, (byte)0, xmlDoc);
                if (cnfModeUpdate != null)
                    root.AppendChild(cnfModeUpdate);
            }

            //Update drwtrdstc[0]
            if (axisDataService.Axis.OD.findObject("drvtrdstc[0]") == null)
            {
                //Update transducers and interfaces
                XmlNode transducerNode = null;
                // With drvtrdstc as one array, the InitCmd with Index #x6271 holds it; 0x6271 is
                // 25201, the index passed to findObject below. That command becomes the anchor,
                // and its Data becomes the comma-separated Transducer text instead of hex bytes.
                var itf_1 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                var itf_2 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                var itf_3 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("InitCmd"))
                {
                    if (configParam.HasChildNodes)
                    {
                        foreach (XmlNode child in configParam.ChildNodes)
                        {
                            if (child.Name == "Index" && child.InnerText == "#x6271")
                            {
                                var value = configParam.SelectSingleNode("Data").InnerText;
                                transducerNode = configParam;
                                var drvtrdstcEntry = axisDataService.Axis.OD.findObject(25201, 0);
                                var fileEntry = (ODEntry)drvtrdstcEntry.Clone();
                                fileEntry.setStringValue(value);
                                var drvtrdstc = (ushort[])drvtrdstcEntry.getValue();
                                itf_1 = new Transducer(drvtrdstc, 0);
                                string transducerValues;
                                // As in SaveConfiguration, an array longer than 104 words gives
                                // three Transducer parts and a shorter one gives one.
                                if (drvtrdstc.Length > 104)
                                {
                                    itf_2 = new Transducer(drvtrdstc, 1);
                                    itf_3 = new Transducer(drvtrdstc, 2);
                                    transducerValues = itf_1.generateFileValue(driveVer) + ", " +
                                                       itf_2.generateFileValue(driveVer) + ", " +
                                                       itf_3.generateFileValue(driveVer);
                                }
                                else
                                {
                                    transducerValues = itf_1.generateFileValue(driveVer);
                                }
                                configParam.SelectSingleNode("Data").InnerText = transducerValues;
                            }
                        }
                    }
                }

                //Update Interfaces
                var config = new List<Transducer>();
                for (var j = 0; j < 3; j++)
                {
                    config.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
                }
                // The six reset commands go in before the #x6271 command, or nowhere if no command
                // had that Index.
                var interfaces = CreateTransducersSequenceForEsiStyle(xmlDoc, config);
                foreach (var xmlElement in interfaces)
                {
                    transducerNode?.ParentNode.InsertBefore(xmlElement, transducerNode);
                }

                // For the two encoder types tested, the pair is inserted directly after the anchor
                // in the order index 1 then index 0, giving num before typ; later interfaces end
                // up closer to the anchor.
                var itf1List = new List<Transducer>();
                if (itf_1.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                    itf_1.Type == TransucerTypeEnum.ENDAT22)
                {
                    itf1List.Add(itf_1);
                    var itf1Pair = CreateTransducersSequenceForEsiStyle(xmlDoc, itf1List);
                    transducerNode?.ParentNode.InsertAfter(itf1Pair[1], transducerNode);
                    transducerNode?.ParentNode.InsertAfter(itf1Pair[0], transducerNode);
                }
                var itf2List = new List<Transducer>();
                if (itf_2.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                    itf_2.Type == TransucerTypeEnum.ENDAT22)
                {
                    itf2List.Add(itf_2);
                    var itf2Pair = CreateTransducersSequenceForEsiStyle(xmlDoc, itf2List);
                    transducerNode?.ParentNode.InsertAfter(itf2Pair[1], transducerNode);
                    transducerNode?.ParentNode.InsertAfter(itf2Pair[0], transducerNode);
                }
                var itf3List = new List<Transducer>();
                if (itf_3.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                    itf_3.Type == TransucerTypeEnum.ENDAT22)
                {
                    itf3List.Add(itf_3);
                    var itf3Pair = CreateTransducersSequenceForEsiStyle(xmlDoc, itf3List);
                    transducerNode?.ParentNode.InsertAfter(itf3Pair[1], transducerNode);
                    transducerNode?.ParentNode.InsertAfter(itf3Pair[0], transducerNode);
                }
            }
            //Update drvtrdstc
            else
            {
                // The per-word form uses the same 312-word gathering and block filtering as
                // SaveConfiguration.
                XmlNode transducerNode = null;
                var drvtrdstc_temp = new ushort[104];
                var drvtrdstc = new ushort[312];

                var filteredDrvtrdstc = new ushort[104];

                for (int i = 0; i < 312; i++)
                {
                    var id = "drvtrdstc[" + i + "]";
                    var tmpdrvtrdstc = axisDataService.Axis.OD.findObject(id);
                    if (tmpdrvtrdstc != null)
                    {
                        drvtrdstc[i] = (ushort)tmpdrvtrdstc.getValue();
                    }
                }

                var subDrvtr = new ushort[104];
                Array.Copy(drvtrdstc, 0, subDrvtr, 0, 104);
                drvtrdstc_temp = generateFileValue(subDrvtr); //Itf 1

                if (axisDataService.Axis.OD.findObject("drvtrdstc[104]") != null)
                {
                    var subDrvtr2 = new ushort[104];
                    Array.Copy(drvtrdstc, 104, subDrvtr2, 0, 104);
                    var drvtrdstc_temp2 = generateFileValue(subDrvtr2); //Itf 2

                    if (axisDataService.Axis.OD.findObject("drvtrdstc[208]") != null)
                    {
                        var subDrvtr3 = new ushort[104];
                        Array.Copy(drvtrdstc, 208, subDrvtr3, 0, 104);
                        var drvtrdstc_temp3 = generateFileValue(subDrvtr3); //Itf 3

                        filteredDrvtrdstc = new ushort[312];
                        drvtrdstc_temp.CopyTo(filteredDrvtrdstc, 0);
                        drvtrdstc_temp2.CopyTo(filteredDrvtrdstc, drvtrdstc_temp.Length);
                        drvtrdstc_temp3.CopyTo(filteredDrvtrdstc, drvtrdstc_temp.Length + drvtrdstc_temp2.Length);
                    }
                    else
                    {
                        filteredDrvtrdstc = new ushort[208];
                        drvtrdstc_temp.CopyTo(filteredDrvtrdstc, 0);
                        drvtrdstc_temp2.CopyTo(filteredDrvtrdstc, drvtrdstc_temp.Length);
                    }
                }
                else
                {
                    filteredDrvtrdstc = new ushort[104];
                    drvtrdstc_temp.CopyTo(filteredDrvtrdstc, 0);
                }

                //Update drvtrdstc[0...311]
                for (int i = 0; i < xmlDoc.GetElementsByTagName("InitCmd").Count; i++)
                {
                    // The tag list is fetched again on every pass, and i steps back after a
                    // removal, so the command that moves into the freed position is not skipped.
                    XmlNode initCmd = xmlDoc.GetElementsByTagName("InitCmd")[i];
                    // The Index text loses its "#x" prefix and is parsed as hex; 25201 is 0x6271.
                    // A command without an Index child makes SelectSingleNode return null.
                    if (initCmd.HasChildNodes && int.Parse(initCmd.SelectSingleNode("Index").InnerText.Remove(0, 2), NumberStyles.HexNumber) == 25201)
                    {
                        // SubIndex minus one gives the array word: SubIndex #x01 is word 0, which
                        // becomes the anchor, and #x65 (101) is word 100, which is removed.
                        var index = int.Parse(initCmd.SelectSingleNode("SubIndex").InnerText.Remove(0, 2), NumberStyles.HexNumber) - 1;
                        if (index == 0)
                        {
                            transducerNode = initCmd;
                        }
                        if (index >= 100 && index <= 103 ||
                            index >= 204 && index <= 207)
                        {
                            initCmd.ParentNode.RemoveChild(initCmd);
                            i--;
                        }
                        else
                        {
                            // Data becomes the filtered word in BitConverter byte order; 0x1234 is
                            // written as "3412".
                            var val = filteredDrvtrdstc[index];
                            initCmd.SelectSingleNode("Data").InnerText = GetHexString(val);
                        }
                        initCmd.SelectSingleNode("Comment").InnerText = "Set DriveTransducerStructure[" + index + "]";
                    }
                    else if (initCmd.HasChildNodes && int.Parse(initCmd.SelectSingleNode("Index").InnerText.Remove(0, 2), NumberStyles.HexNumber) == 25202)
                    {
                        // Index 25202 (0x6272) continues the array at an offset of 255: SubIndex
                        // #x01 maps to word 255 and #x36 (54) to 308, which is removed along with
                        // 309 to 311.
                        var index = int.Parse(initCmd.SelectSingleNode("SubIndex").InnerText.Remove(0, 2), NumberStyles.HexNumber) - 1;

                        index = index + 255;


                        if (index >= 308 && index <= 311)
                        {
                            initCmd.ParentNode.RemoveChild(initCmd);
                            i--;
                        }
                        else
                        {
                            var val = filteredDrvtrdstc[index];
                            initCmd.SelectSingleNode("Data").InnerText = GetHexString(val);
                        }
                        initCmd.SelectSingleNode("Comment").InnerText = "Set DriveTransducerStructure[" + index + "]";

                    }
                }

                //Update interfaces
                var config = new List<Transducer>();
                for (var j = 0; j < 3; j++)
                {
                    config.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
                }
                // The six reset commands go before the word-0 command, or nowhere if none was
                // found.
                var interfaces = CreateTransducersSequenceForEsiStyle(xmlDoc, config);
                foreach (var xmlElement in interfaces)
                {
                    transducerNode?.ParentNode.InsertBefore(xmlElement, transducerNode);
                }
            }

            //Reorder Entries
            XmlNode insertBefore = null;
            // The same reverse-gather-then-insert-after scheme as in SaveConfiguration applies.
            // The anchor is the last command with Index #x6202 or #x6272, which includes the
            // drvtrdtyp commands generated above, and #x606A commands move behind it.
            var orderedEntries = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("InitCmd"))
            {
                if (configParam.HasChildNodes)
                {
                    var indexNumber = configParam.SelectSingleNode("Index");
                    if (indexNumber.InnerText == "#x606A") //0x606A
                    {
                        orderedEntries.AddFirst(configParam);
                    }
                    else if (
                        indexNumber.InnerText == "#x6202" ||
                        indexNumber.InnerText == "#x6272") //0x6202
                    {
                        insertBefore = configParam;
                    }
                }
            }

            //Update entries in order
            foreach (var xmlNode in orderedEntries)
            {
                // Without any anchor command, insertBefore is null here.
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }


            insertBefore = null;
            orderedEntries = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("InitCmd"))
            {
                if (configParam.HasChildNodes)
                {
                    var indexNumber = configParam.SelectSingleNode("Index");
                    var subIndexNumber = configParam.SelectSingleNode("SubIndex");
                    // SubIndex 01 and 02 of #x6037 follow the same anchor; because the anchor is
                    // unchanged, they land between it and the #x606A commands moved before.
                    if (indexNumber.InnerText == "#x6037" &&
                        (subIndexNumber.InnerText == "#x01" || subIndexNumber.InnerText == "#x02")) //0x6037
                    {
                        orderedEntries.AddFirst(configParam);
                        continue;
                    }

                    if (indexNumber.InnerText == "#x6202" ||
                        indexNumber.InnerText == "#x6272") //0x6202
                    {
                        insertBefore = configParam;
                    }
                }
            }

            //Update entries in order
            foreach (var xmlNode in orderedEntries)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }

            insertBefore = null;
            orderedEntries = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("InitCmd"))
            {
                if (configParam.HasChildNodes)
                {
                    var indexNumber = configParam.SelectSingleNode("Index");
                    var subIndexNumber = configParam.SelectSingleNode("SubIndex");
                    // Every #x62A0 command moves behind the last #x62A4 command with SubIndex
                    // #x07.
                    if (indexNumber.InnerText == "#x62A0" )//0x62A0
                    {
                        orderedEntries.AddFirst(configParam);
                    }
                    else if (
                        indexNumber.InnerText == "#x62A4" && subIndexNumber.InnerText == "#x07")
                    {
                        insertBefore = configParam;
                    }
                }
            }

            //Update entries in order
            foreach (var xmlNode in orderedEntries)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }


            insertBefore = null;
            orderedEntries = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("InitCmd"))
            {
                if (configParam.HasChildNodes)
                {
                    var indexNumber = configParam.SelectSingleNode("Index");
                    // #x6092 commands move behind the last #x6065 command.
                    if (indexNumber.InnerText == "#x6092")//0x6092
                    {
                        orderedEntries.AddFirst(configParam);
                    }
                    else if (indexNumber.InnerText == "#x6065") //0x6065
                    {
                        insertBefore = configParam;
                    }
                }
            }

            //Update entries in order
            foreach (var xmlNode in orderedEntries)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }

            insertBefore = null;
            orderedEntries = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("InitCmd"))
            {
                if (configParam.HasChildNodes)
                {
                    var indexNumber = configParam.SelectSingleNode("Index");
                    var subIndexNumber = configParam.SelectSingleNode("SubIndex");
                    // Subindex #x00 of the four mapping indices moves behind #x1A03 SubIndex #x08.
                    // Matching compares exact text, so a SubIndex written as "#x0" is not equal to
                    // "#x00".
                    if (
                        (indexNumber.InnerText == "#x1602" && subIndexNumber.InnerText == "#x00") ||
                        (indexNumber.InnerText == "#x1603" && subIndexNumber.InnerText == "#x00") ||
                        (indexNumber.InnerText == "#x1A02" && subIndexNumber.InnerText == "#x00") ||
                        (indexNumber.InnerText == "#x1A03" && subIndexNumber.InnerText == "#x00"))
                    {
                        orderedEntries.AddFirst(configParam);
                    }
                    else if (indexNumber.InnerText == "#x1A03" && subIndexNumber.InnerText == "#x08")
                    {
                        insertBefore = configParam;
                    }
                }
            }

            //Update entries in order
            foreach (var xmlNode in orderedEntries)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }


            return xmlDoc;
        }

        public static XmlDocument CreateConfigurationScheleton(IAxisDataService axisDataService, SoftwareConfiguration CurrentVersion)
        {
            // Builds a Configuration template with only FirmwareVersion. Entries come in
            // dictionary order without sorting and are read through AppendEntry, and the
            // transducer text depends on CurrentVersion rather than only on the drive's layout.
            // Only a Param whose ID is exactly drvtrdstc is rewritten; when the dictionary splits
            // the structure into drvtrdstc[n] entries, no anchor is found and no interface Params
            // are added.
            var driveVer = axisDataService.Axis.DriveVersion;
            var xmlDoc = new XmlDocument();
            var node = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(node);

            // Configuration
            var root = xmlDoc.CreateElement("Configuration");
            xmlDoc.AppendChild(root);

            // FirmwareVersion
            var firmwareVersion = xmlDoc.CreateElement("FirmwareVersion");
            var firmwareVersionId = xmlDoc.CreateAttribute("ID");
            firmwareVersionId.Value = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            firmwareVersion.Attributes.Append(firmwareVersionId);
            root.AppendChild(firmwareVersion);

            //Parameters
            var parameters = xmlDoc.CreateElement("Parameters");
            root.AppendChild(parameters);


            // The list is not sorted, unlike in the other exports, so Params keep the order
            // returned by GetObjectList.
            var objectsList = axisDataService.Axis.OD.GetObjectList();
            foreach (var odEntry in objectsList)
            {
                if (odEntry.hasSubEntries())
                {
                    foreach (var odSubEntry in odEntry.subNodes)
                    {
                        // Same reserved drvtrdstc words as in SaveConfiguration; the analog_out3
                        // pair is not excluded here.
                        if (odSubEntry.ID.Equals("drvtrdstc[100]") || odSubEntry.ID.Equals("drvtrdstc[101]")
                            || odSubEntry.ID.Equals("drvtrdstc[102]") || odSubEntry.ID.Equals("drvtrdstc[103]")
                            || odSubEntry.ID.Equals("drvtrdstc[204]") || odSubEntry.ID.Equals("drvtrdstc[205]")
                            || odSubEntry.ID.Equals("drvtrdstc[206]") || odSubEntry.ID.Equals("drvtrdstc[207]")
                            || odSubEntry.ID.Equals("drvtrdstc[308]") || odSubEntry.ID.Equals("drvtrdstc[309]")
                            || odSubEntry.ID.Equals("drvtrdstc[310]") || odSubEntry.ID.Equals("drvtrdstc[311]"))
                        {
                            //should skip
                        }
                        else
                        {
                            var update = AppendEntry(axisDataService, odSubEntry, xmlDoc);
                            if (update != null)
                                parameters.AppendChild(update);
                        }
                    }
                }
                else
                {
                    var update = AppendEntry(axisDataService, odEntry, xmlDoc);
                    if (update != null)
                        parameters.AppendChild(update);
                }
            }

            XmlNode transducerNode = null;
            var itf_1 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            var itf_2 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            var itf_3 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0 &&
                    configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                {
                    transducerNode = configParam;
                    var id = configParam.Attributes.GetNamedItem("ID").Value;
                    var value = configParam.Attributes.GetNamedItem("value").Value;
                    var drvtrdstcEntry = axisDataService.Axis.OD.findObject(id);
                    var fileEntry = (ODEntry)drvtrdstcEntry.Clone();
                    fileEntry.setStringValue(value);
                    var drvtrdstc = (ushort[])drvtrdstcEntry.getValue();
                    var transValue = string.Empty;
                    // The DS-family configurations trim the array to 104 words and build a single
                    // Transducer for interface 0, kept in itf_3; the value is its text alone.
                    // itf_3 is never tested for an encoder pair below, so this branch adds none.
                    if (
                        CurrentVersion == SoftwareConfiguration.DS2020 ||
                        CurrentVersion == SoftwareConfiguration.DR2020 ||
                        CurrentVersion == SoftwareConfiguration.DI2020 ||
                        CurrentVersion == SoftwareConfiguration.PUMP_DS ||
                        CurrentVersion == SoftwareConfiguration.DE2020)
                    {
                        drvtrdstc = CheckArrayItemsForDS2020(drvtrdstc);
                        itf_3 = new Transducer(drvtrdstc, 0);

                        transValue = itf_3.generateFileValue(driveVer);
                    }
                    else
                    {
                        // Other configurations take itf_3 from interface 0, itf_2 from
                        // interface 1 and itf_1 from interface 2; the value joins itf_3, itf_2
                        // and itf_1 with ", ".
                        itf_3 = new Transducer(drvtrdstc, 0);
                        itf_2 = new Transducer(drvtrdstc, 1);
                        itf_1 = new Transducer(drvtrdstc, 2);
                        transValue = itf_3.generateFileValue(driveVer) +
                                     ", " + itf_2.generateFileValue(driveVer) +
                                     ", " + itf_1.generateFileValue(driveVer);
                    }


                    configParam.Attributes.GetNamedItem("value").Value = transValue;
                }
            }
            var config = new List<Transducer>();
            for (var j = 0; j < 3; j++)
            {
                config.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
            }
            // The six reset Params are added only when a drvtrdstc Param exists.
            if (transducerNode != null)
            {
                var interfaces = CreateTransducersSequence(xmlDoc, config);
                foreach (var xmlElement in interfaces)
                {
                    transducerNode.ParentNode.InsertBefore(xmlElement, transducerNode);
                }
            }
            // Encoder pairs are added for itf_2 and then itf_1, each directly after the node, so
            // itf_1's pair ends up first after drvtrdstc.
            var itf2List = new List<Transducer>();
            if (itf_2.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                itf_2.Type == TransucerTypeEnum.ENDAT22)
            {
                itf2List.Add(itf_2);
                var itf2Pair = CreateTransducersSequence(xmlDoc, itf2List);
                if (transducerNode != null)
                {
                    transducerNode.ParentNode.InsertAfter(itf2Pair[1], transducerNode);
                    transducerNode.ParentNode.InsertAfter(itf2Pair[0], transducerNode);
                }
            }
            var itf1List = new List<Transducer>();
            if (itf_1.Type == TransucerTypeEnum.STEGMANN_ENCODER ||
                itf_1.Type == TransucerTypeEnum.ENDAT22)
            {
                itf1List.Add(itf_1);

                var itf1Pair = CreateTransducersSequence(xmlDoc, itf1List);

                if (transducerNode != null)
                {
                    transducerNode.ParentNode.InsertAfter(itf1Pair[1], transducerNode);
                    transducerNode.ParentNode.InsertAfter(itf1Pair[0], transducerNode);
                }
            }

            // In this pass the anchor has to match drvtrdstc exactly, not by Contains.
            XmlNode insertBefore = null;
            var paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    if (configParam.Attributes.GetNamedItem("ID").Value.Equals("sensorSelectionCode"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                             configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                if (xmlNode != null && insertBefore != null)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                    insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
                }
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    if (configParam.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select") ||
                        configParam.Attributes.GetNamedItem("ID").Value.Equals("aux2_in_select"))
                    {
                        if (configParam != null)
                            paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                             configParam.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                    {
                        if (configParam != null)
                            insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                // Without a drvtrdtyp or drvtrdstc Param the aux select Params stay where they
                // are.
                if (insertBefore != null)
                {
                    xmlNode.ParentNode.RemoveChild(xmlNode);
                    insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
                }
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    // filterType Params move behind the last poleDump[6] Param; this export has no
                    // pass that moves the feed Params.
                    if (configParam.Attributes.GetNamedItem("ID").Value.StartsWith("filterType"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("poleDump[6]"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }

            insertBefore = null;
            paramsToMove = new LinkedList<XmlNode>();
            foreach (XmlNode configParam in xmlDoc.GetElementsByTagName("Param"))
            {
                if (configParam.Attributes != null && configParam.Attributes.Count != 0)
                {
                    // The map-number Params move behind the last locpdtmap[15] Param, as in
                    // SaveConfiguration.
                    if (configParam.Attributes.GetNamedItem("ID").Value.StartsWith("locpdrmapnum") ||
                        configParam.Attributes.GetNamedItem("ID").Value.StartsWith("locpdtmapnum"))
                    {
                        paramsToMove.AddFirst(configParam);
                    }
                    else if (configParam.Attributes.GetNamedItem("ID").Value.Equals("locpdtmap[15]"))
                    {
                        insertBefore = configParam;
                    }
                }
            }
            foreach (XmlNode xmlNode in paramsToMove)
            {
                xmlNode.ParentNode.RemoveChild(xmlNode);
                insertBefore.ParentNode.InsertAfter(xmlNode, insertBefore);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Checks if an array has the specific numbers of items, expeccially for DS2020 software
        /// </summary>
        /// <param name="valueToCheck"></param>
        /// <returns></returns>
        private static ushort[] CheckArrayItemsForDS2020(ushort[] valueToCheck)
        {
            // An array of exactly 104 words is returned as the same instance. Any other length
            // gives a new array with words 0 to 95 copied and 96 to 103 set to zero, so a 312-word
            // array keeps only its first 96 words. An array shorter than 96 words throws.
            var result = new ushort[104];
            if (valueToCheck.Length == 104)
            {
                result = valueToCheck;
            }
            else
            {
                for (var i = 0; i < 104; i++)
                {
                    if (i < 96)
                    {
                        result[i] = valueToCheck[i];
                    }
                    else
                    {
                        result[i] = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the interfaces sequence.
        /// </summary>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <param name="config">The configuration.</param>
        /// <returns>List&lt;XmlElement&gt;.</returns>
        private static List<XmlElement> CreateTransducersSequence(XmlDocument xmldoc, List<Transducer> config)
        {
            // Each Transducer becomes two Param elements that are not yet attached to the
            // document; the caller decides where they go. The order is drvtrdnum, then drvtrdtyp,
            // per interface.
            var resultList = new List<XmlElement>();
            foreach (var transducer in config)
            {
                //drvtrdnum
                var drvtrdnum = xmldoc.CreateElement("Param");
                var drvtrdnumId = xmldoc.CreateAttribute("ID");
                drvtrdnumId.Value = "drvtrdnum";
                var drvtrdnumType = xmldoc.CreateAttribute("type");
                drvtrdnumType.Value = "UINT08";
                var drvtrdnumValue = xmldoc.CreateAttribute("value");
                // The written number is one above ItfNumber, while the note uses ItfNumber itself:
                // interface 2 gives value "3" and the note "Select Interface 2".
                drvtrdnumValue.Value = (transducer.ItfNumber + 1).ToString();
                var drvtrdnumNote = xmldoc.CreateAttribute("note");
                drvtrdnumNote.Value = "Select Interface " + transducer.ItfNumber;
                drvtrdnum.Attributes.Append(drvtrdnumId);
                drvtrdnum.Attributes.Append(drvtrdnumType);
                drvtrdnum.Attributes.Append(drvtrdnumValue);
                drvtrdnum.Attributes.Append(drvtrdnumNote);
                resultList.Add(drvtrdnum);

                //drvtrdtyp
                var drvtrdtyp = xmldoc.CreateElement("Param");
                var drvtrdtypId = xmldoc.CreateAttribute("ID");
                drvtrdtypId.Value = "drvtrdtyp";
                var drvtrdtypType = xmldoc.CreateAttribute("type");
                drvtrdtypType.Value = "INT08";
                var drvtrdtypValue = xmldoc.CreateAttribute("value");
                // The type is written as the ushort of its enum value; the note says Reset when
                // that value is 0 and Set otherwise. LoadParameters offline looks for the "Set
                // Interface 1" and "Set Interface 2" notes.
                drvtrdtypValue.Value = ((ushort)transducer.Type).ToString();
                var drvtrdtypNote = xmldoc.CreateAttribute("note");
                drvtrdtypNote.Value = transducer.Type == TransucerTypeEnum.NO_TRANSDUCER ? "Reset Interface " + transducer.ItfNumber : "Set Interface " + transducer.ItfNumber;
                drvtrdtyp.Attributes.Append(drvtrdtypId);
                drvtrdtyp.Attributes.Append(drvtrdtypType);
                drvtrdtyp.Attributes.Append(drvtrdtypValue);
                drvtrdtyp.Attributes.Append(drvtrdtypNote);
                resultList.Add(drvtrdtyp);
            }

            return resultList;
        }

        /// <summary>
        /// Create the transducers sequence - EsiStyle.
        /// </summary>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <param name="config">The configuration.</param>
        /// <returns>List&lt;XmlElement&gt;.</returns>
        private static List<XmlElement> CreateTransducersSequenceForEsiStyle(XmlDocument xmldoc, List<Transducer> config)
        {
            // Produces the same two steps as InitCmds: #x6201 with ItfNumber plus one, and #x6202
            // with the type. Each command gets Transition IP and Ccs 1, like the entry commands.
            var result = new List<XmlElement>();
            foreach (var transducer in config)
            {
                //drvtrdnum
                var drvtrdnum = xmldoc.CreateElement("InitCmd");
                var drvtrdnumTransition = xmldoc.CreateElement("Transition");
                drvtrdnumTransition.InnerText = "IP";
                var drvtrdnumTimeout = xmldoc.CreateElement("Timeout");
                drvtrdnumTimeout.InnerText = "5000";
                var drvtrdnumCcs = xmldoc.CreateElement("Ccs");
                drvtrdnumCcs.InnerText = "1";
                var drvtrdnumIndex = xmldoc.CreateElement("Index");
                drvtrdnumIndex.InnerText = "#x6201";
                var drvtrdnumSubIndex = xmldoc.CreateElement("SubIndex");
                drvtrdnumSubIndex.InnerText = "#x0";
                var drvtrdnumData = xmldoc.CreateElement("Data");
                // The byte is formatted as two hex digits: ItfNumber 2 gives "03".
                drvtrdnumData.InnerText = GetHexString((byte)(transducer.ItfNumber + 1));
                var drvtrdnumComment = xmldoc.CreateElement("Comment");
                drvtrdnumComment.InnerText = "Set drvtrdnum";
                drvtrdnum.AppendChild(drvtrdnumTransition);
                drvtrdnum.AppendChild(drvtrdnumTimeout);
                drvtrdnum.AppendChild(drvtrdnumCcs);
                drvtrdnum.AppendChild(drvtrdnumIndex);
                drvtrdnum.AppendChild(drvtrdnumSubIndex);
                drvtrdnum.AppendChild(drvtrdnumData);
                drvtrdnum.AppendChild(drvtrdnumComment);
                result.Add(drvtrdnum);

                //drvtrdtyp
                var drvtrdtyp = xmldoc.CreateElement("InitCmd");
                var drvtrdtypTransition = xmldoc.CreateElement("Transition");
                drvtrdtypTransition.InnerText = "IP";
                var drvtrdtypTimeout = xmldoc.CreateElement("Timeout");
                // drvtrdtyp commands get a 1000 timeout, while drvtrdnum and the entry commands
                // get 5000.
                drvtrdtypTimeout.InnerText = "1000";
                var drvtrdtypCcs = xmldoc.CreateElement("Ccs");
                drvtrdtypCcs.InnerText = "1";
                var drvtrdtypIndex = xmldoc.CreateElement("Index");
                drvtrdtypIndex.InnerText = "#x6202";
                var drvtrdtypSubIndex = xmldoc.CreateElement("SubIndex");
                drvtrdtypSubIndex.InnerText = "#x0";
                var drvtrdtypData = xmldoc.CreateElement("Data");
                // The sbyte cast writes a negative type in two's complement: -1 becomes "FF".
                drvtrdtypData.InnerText = GetHexString((sbyte)transducer.Type);
                var drvtrdtypComment = xmldoc.CreateElement("Comment");
                drvtrdtypComment.InnerText = "Set drvtrdtyp";
                drvtrdtyp.AppendChild(drvtrdtypTransition);
                drvtrdtyp.AppendChild(drvtrdtypTimeout);
                drvtrdtyp.AppendChild(drvtrdtypCcs);
                drvtrdtyp.AppendChild(drvtrdtypIndex);
                drvtrdtyp.AppendChild(drvtrdtypSubIndex);
                drvtrdtyp.AppendChild(drvtrdtypData);
                drvtrdtyp.AppendChild(drvtrdtypComment);
                result.Add(drvtrdtyp);
            }

            return result;
        }

        /// <summary>
        /// Updates the and  append factory entry. Only these parameters are exported since they are the ones 
        /// the GUI uses to set parameters from the multiple user levels
        /// </summary>
        /// <param name="axisDataService">The axis data service.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <returns>XmlElement.</returns>
        private static XmlElement UpdateAndAppendFactoryEntry(IAxisDataService axisDataService, ODEntry entry, XmlDocument xmldoc)
        {
            // Only FACTORY entries of the DRIVE block pass, minus the two excluded IDs.
            if (entry == null || entry.StorageType != StorageType.FACTORY_SETTINGS || entry.LogicBlock != LogicBlock.APPLICATION ||
                entry.ID.Equals("interpSubmodeSelect[0]") || entry.ID.Equals("filterTypeNum"))
                return null;

            // ReadUpdated refreshes the entry from the drive before SaveableParameter takes its
            // name, type, value and note.
            axisDataService.ReadUpdated(entry.ID);

            var sp = new SaveableParameter(entry);

            var node = xmldoc.CreateElement("Param");

            var id = xmldoc.CreateAttribute("ID");
            id.Value = sp.Name;

            var dataType = xmldoc.CreateAttribute("type");
            dataType.Value = sp.Type;

            var value = xmldoc.CreateAttribute("value");
            // An array is written as one ", "-joined string via ConvertArray; any other value uses
            // ToString. The element carries only ID, type, value and note: no index, subindex or
            // size.
            if (sp.Value is Array)
            {
                value.Value = ConvertArray.ArrayToString((IList)sp.Value, ", ");

            }
            else
            {
                value.Value = sp.Value.ToString();
            }

            var note = xmldoc.CreateAttribute("note");
            note.Value = sp.Note;

            node.Attributes.Append(id);
            node.Attributes.Append(dataType);
            node.Attributes.Append(value);
            node.Attributes.Append(note);

            return node;
        }

        /// <summary>
        /// Updates the and append entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <returns>XmlElement.</returns>
        private static XmlElement UpdateAndAppendEntry(IAxisDataService axisDataService, ODEntry entry, XmlDocument xmldoc)
        {
            // Reads mansfwver for every entry, because the exception below depends on it.
            var firmwareVersion = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            if (entry == null || entry.StorageType != StorageType.CUSTOMER_SETTINGS || entry.LogicBlock != LogicBlock.APPLICATION ||
                entry.ID.Equals("interpSubmodeSelect[0]") || entry.ID.Equals("filterTypeNum"))
            {
                // A rejected entry is still exported when it is rs422can_enable and the firmware
                // string contains dw2020; all other rejected entries return null.
                if (!entry.ID.Equals("rs422can_enable") || !firmwareVersion.Contains("dw2020"))
                    return null;
            }

            // The refreshed value is what the file records; the attributes come out in the order
            // ID, type, index, subindex, size, value, note.
            axisDataService.ReadUpdated(entry.ID);

            var sp = new SaveableParameter(entry);

            var node = xmldoc.CreateElement("Param");

            var id = xmldoc.CreateAttribute("ID");
            id.Value = sp.Name;

            var index = xmldoc.CreateAttribute("index");
            index.Value = sp.Index;

            var subIndex = xmldoc.CreateAttribute("subindex");
            subIndex.Value = sp.Subindex;

            var size = xmldoc.CreateAttribute("size");
            size.Value = sp.Size;

            var dataType = xmldoc.CreateAttribute("type");
            dataType.Value = sp.Type;

            var value = xmldoc.CreateAttribute("value");
            if (sp.Value is Array)
            {
                value.Value = ConvertArray.ArrayToString((IList)sp.Value, ", ");

            }
            else
            {
                value.Value = sp.Value.ToString();
            }

            var note = xmldoc.CreateAttribute("note");
            note.Value = sp.Note;

            node.Attributes.Append(id);
            node.Attributes.Append(dataType);
            node.Attributes.Append(index);
            node.Attributes.Append(subIndex);
            node.Attributes.Append(size);
            node.Attributes.Append(value);
            node.Attributes.Append(note);

            return node;
        }

        /// <summary>
        /// Writes the current mode.
        /// </summary>
        /// <param name="cnfModEntry">The current mode entry.</param>
        /// <param name="value">The value.</param>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <returns>XmlElement.</returns>
        private static XmlElement WriteCnfMod(ODEntry cnfModEntry, object value, XmlDocument xmldoc)
        {
            // The clone carries the requested value, so the dictionary's cnfmod entry keeps its
            // own value; Index and SubIndex still come from the original entry.
            var newODEntry = (ODEntry)cnfModEntry.Clone();
            newODEntry.setValue(value);
            var sp = new SaveableParameter(cnfModEntry);

            var initCmd = xmldoc.CreateElement("InitCmd");
            var transistionElement = xmldoc.CreateElement("Transition");
            transistionElement.InnerText = "IP";
            var timeOutElement = xmldoc.CreateElement("Timeout");
            timeOutElement.InnerText = "5000";
            var ccsElement = xmldoc.CreateElement("Ccs");
            ccsElement.InnerText = "1";
            var indexElement = xmldoc.CreateElement("Index");
            // Remove(0, 2) drops the first two characters of the index text before "#x" is
            // prepended, and this needs the text to have at least two characters.
            indexElement.InnerText = "#x" + sp.Index.Remove(0, 2);
            var subIndexElement = xmldoc.CreateElement("SubIndex");
            subIndexElement.InnerText = "#x" + sp.Subindex.Remove(0, 2);
            var dataElement = xmldoc.CreateElement("Data");
            dataElement.InnerText = GetDataValue(newODEntry);
            var commentElement = xmldoc.CreateElement("Comment");
            commentElement.InnerText = "Set " + newODEntry.GetDescription();
            initCmd.AppendChild(transistionElement);
            initCmd.AppendChild(timeOutElement);
            initCmd.AppendChild(ccsElement);
            initCmd.AppendChild(indexElement);
            initCmd.AppendChild(subIndexElement);
            initCmd.AppendChild(dataElement);
            initCmd.AppendChild(commentElement);

            return initCmd;
        }



        /// <summary>
        /// Updates the and append entry esi.
        /// </summary>
        /// <param name="axisDataService">The axis data service.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <returns>XmlElement.</returns>
        private static XmlElement UpdateAndAppendEntryEsiStyle(IAxisDataService axisDataService, ODEntry entry, XmlDocument xmldoc)
        {
            // Applies the same filter and dw2020 exception as UpdateAndAppendEntry, then refreshes
            // the entry from the drive and formats a clone of it.
            var firmwareVersion = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            if (entry == null || entry.StorageType != StorageType.CUSTOMER_SETTINGS || entry.LogicBlock != LogicBlock.APPLICATION ||
                entry.ID.Equals("interpSubmodeSelect[0]") || entry.ID.Equals("filterTypeNum"))
            {
                if (!entry.ID.Equals("rs422can_enable") || !firmwareVersion.Contains("dw2020"))
                    return null;
            }

            axisDataService.ReadUpdated(entry.ID);

            // Read old object data 
            var oldEntryData = (ODEntry)entry.Clone();

            // The Data text comes from GetDataValue on the refreshed clone; an array type it does
            // not handle throws "Unsupported array" and ends the whole export.
            var sp = new SaveableParameter(entry);

            var initCmd = xmldoc.CreateElement("InitCmd");
            var transistionElement = xmldoc.CreateElement("Transition");
            transistionElement.InnerText = "IP";
            var timeOutElement = xmldoc.CreateElement("Timeout");
            timeOutElement.InnerText = "5000";
            var ccsElement = xmldoc.CreateElement("Ccs");
            ccsElement.InnerText = "1";
            var indexElement = xmldoc.CreateElement("Index");
            indexElement.InnerText = "#x" + sp.Index.Remove(0, 2);
            var subIndexElement = xmldoc.CreateElement("SubIndex");
            subIndexElement.InnerText = "#x" + sp.Subindex.Remove(0, 2);
            var dataElement = xmldoc.CreateElement("Data");
            dataElement.InnerText = GetDataValue(oldEntryData);
            var commentElement = xmldoc.CreateElement("Comment");
            commentElement.InnerText = "Set " + oldEntryData.GetDescription();
            initCmd.AppendChild(transistionElement);
            initCmd.AppendChild(timeOutElement);
            initCmd.AppendChild(ccsElement);
            initCmd.AppendChild(indexElement);
            initCmd.AppendChild(subIndexElement);
            initCmd.AppendChild(dataElement);
            initCmd.AppendChild(commentElement);

            return initCmd;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="str">The string.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(string str)
        {
            // Each character becomes at least two hex digits: "AB" gives "4142"; a character above
            // 0xFF gives more than two digits.
            var strHex = string.Empty;
            foreach (var c in str.ToCharArray())
            {
                strHex += ((ushort)c).ToString("X2");
            }

            return strHex;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(sbyte value)
        {
            // Negative values come out in two's complement: -1 gives "FF" and 10 gives "0A".
            return value.ToString("X2");
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(byte value)
        {
            // 200 gives "C8".
            return value.ToString("X2");
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(uint value)
        {
            // Bytes follow BitConverter order, least significant first on a little-endian machine:
            // 0x12345678 gives "78563412".
            var strHex = string.Empty;
            foreach (var b in BitConverter.GetBytes(value))
            {
                strHex += ((ushort)b).ToString("X2");
            }

            return strHex;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(int value)
        {
            // Two's complement bytes, least significant first on a little-endian machine: -2 gives
            // "FEFFFFFF".
            var strHex = string.Empty;
            foreach (var b in BitConverter.GetBytes(value))
            {
                strHex += ((ushort)b).ToString("X2");
            }

            return strHex;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(ushort value)
        {
            // 0x1234 gives "3412" on a little-endian machine; the per-word drvtrdstc Data uses
            // this form.
            var strHex = string.Empty;
            foreach (var b in BitConverter.GetBytes(value))
            {
                strHex += ((ushort)b).ToString("X2");
            }

            return strHex;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(byte[] value)
        {
            // Bytes are concatenated in array order: {0x01, 0xAB} gives "01AB".
            var strHex = string.Empty;
            for (var i = 0; i < value.Count(); i++)
            {

                strHex += value[i].ToString("X2");

            }

            return strHex;
        }
        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(ushort[] value)
        {
            // Each word adds its own bytes in BitConverter order: {0x0102, 0x0003} gives
            // "02010300" on a little-endian machine.
            var strHex = string.Empty;
            for (var i = 0; i < value.Count(); i++)
            {
                foreach (var b in BitConverter.GetBytes(value[i]))
                {
                    strHex += ((ushort)b).ToString("X2");
                }
            }

            return strHex;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(short value)
        {
            // -1 gives "FFFF".
            var strHex = string.Empty;
            foreach (var b in BitConverter.GetBytes(value))
            {
                strHex += ((ushort)b).ToString("X2");
            }

            return strHex;
        }

        /// <summary>
        /// Gets the hexadecimal string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.String.</returns>
        private static string GetHexString(float value)
        {
            // The IEEE single-precision bits are written in BitConverter order: 1.0f, whose bits
            // are 0x3F800000, gives "0000803F" on a little-endian machine.
            var strHex = string.Empty;
            foreach (var b in BitConverter.GetBytes(value))
            {
                strHex += ((ushort)b).ToString("X2");
            }

            return strHex;
        }

        /// <summary>
        /// Gets the data value.
        /// </summary>
        /// <param name="clone">The clone.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="System.Exception">Unsupported array</exception>
        private static string GetDataValue(ODEntry clone)
        {
            // The data type code selects the overload from the cast each case uses: 2 sbyte, 5
            // byte, 3 short, 6 ushort, 4 int, 7 uint, 8 float, 9 string. Codes not listed give an
            // empty string.
            var result = string.Empty;
            var datatype = clone.getDataType();
            // Only a full entry with more than one element takes the array path; a sub-entry, and
            // type 9 at any count, is formatted as a single value.
            if (!(clone is ODSubEntry) && clone.getElementNumber() > 1 && datatype != ODEntry.DATA_TYPE_CHR)
            {
                if (datatype == ODEntry.DATA_TYPE_U16)
                {
                    result = GetHexString((ushort[])clone.getValue());
                }
                else if (datatype == ODEntry.DATA_TYPE_U08)
                {
                    var field = (byte[])clone.getValue();
                    // Byte arrays are formatted from getBytes rather than from the value.
                    result = GetHexString(clone.getBytes());
                }
                else
                    throw new Exception("Unsupported array");
            }
            else
            {
                switch (datatype)
                {
                    case ODEntry.DATA_TYPE_S08:
                        result = GetHexString((sbyte)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_U08:
                        result = GetHexString((byte)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_S16:
                        result = GetHexString((short)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_U16:
                        result = GetHexString((ushort)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_S32:
                        result = GetHexString((int)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_U32:
                        result = GetHexString((uint)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_F32:
                        result = GetHexString((float)clone.getValue());
                        break;
                    case ODEntry.DATA_TYPE_CHR:
                        result = GetHexString((string)clone.getValue());
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Append the entry data in xml format.
        /// </summary>
        /// <param name="axisDataService">The axis data service instance.</param>
        /// <param name="entry">The entry to be appended.</param>
        /// <param name="xmldoc">The xmldoc.</param>
        /// <returns>XmlElement.</returns>
        private static XmlElement AppendEntry(IAxisDataService axisDataService, ODEntry entry, XmlDocument xmldoc)
        {
            // Same filter as UpdateAndAppendEntry, but without the rs422can_enable exception.
            if (entry == null || entry.StorageType != StorageType.CUSTOMER_SETTINGS || entry.LogicBlock != LogicBlock.APPLICATION ||
                entry.ID.Equals("interpSubmodeSelect[0]") || entry.ID.Equals("filterTypeNum"))
                return null;

            // This uses Read rather than ReadUpdated; the attributes are the same seven, in the
            // same order, as in UpdateAndAppendEntry.
            axisDataService.Read(entry.ID);

            var sp = new SaveableParameter(entry);

            var node = xmldoc.CreateElement("Param");

            var id = xmldoc.CreateAttribute("ID");
            id.Value = sp.Name;

            var index = xmldoc.CreateAttribute("index");
            index.Value = sp.Index;

            var subIndex = xmldoc.CreateAttribute("subindex");
            subIndex.Value = sp.Subindex;

            var size = xmldoc.CreateAttribute("size");
            size.Value = sp.Size;

            var dataType = xmldoc.CreateAttribute("type");
            dataType.Value = sp.Type;

            var value = xmldoc.CreateAttribute("value");
            if (sp.Value is Array)
            {
                value.Value = ConvertArray.ArrayToString((IList)sp.Value, ", ");

            }
            else
            {
                value.Value = sp.Value.ToString();
            }

            var note = xmldoc.CreateAttribute("note");
            note.Value = sp.Note;

            node.Attributes.Append(id);
            node.Attributes.Append(dataType);
            node.Attributes.Append(index);
            node.Attributes.Append(subIndex);
            node.Attributes.Append(size);
            node.Attributes.Append(value);
            node.Attributes.Append(note);

            return node;
        }

        /// <summary>
        /// Generate the received drvtrdstc array.
        /// </summary>
        /// <param name="drvtrdstc">The drvtrdstc array to create.</param>
        /// <returns>ushort[].</returns>
        public static ushort[] generateFileValue(ushort[] drvtrdstc)
        {
            // Works on one 104-word interface block; CopyTo throws for a source longer than 104
            // words, and every caller here passes exactly 104.
            var drvtrdstcValue = new ushort[104];
            drvtrdstc.CopyTo(drvtrdstcValue, 0);
            // Word 0 holds the transducer type and decides which other words survive; for a type
            // not handled below, the copy is returned unchanged.
            var transducerType = (TransucerTypeEnum)drvtrdstc[0];

            // For the two encoder types, NO_TRANSDUCER and SENSOR_DISABLED, only word 0 is kept
            // and the rest become 0.
            if (((transducerType == TransucerTypeEnum.STEGMANN_ENCODER) ||
                      (transducerType == TransucerTypeEnum.ENDAT22)) ||
                     (transducerType == TransucerTypeEnum.NO_TRANSDUCER) ||
                     (transducerType == TransucerTypeEnum.SENSOR_DISABLED))
            {
                for (int i = 1; i < 104; i++)
                {
                    drvtrdstcValue[i] = 0;
                }
            }
            else if ((transducerType == TransucerTypeEnum.SINCODER_5Vcc) ||
                    (transducerType == TransucerTypeEnum.SINCODER_8Vcc))
            {
                // For the two types in this test, words 0 to 3, 76 and 77 are kept and all other
                // words become 0.
                for (int i = 0; i < 104; i++)
                {
                    if (i < 4)
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else if ((i == 76) || (i == 77))
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else
                    {
                        drvtrdstcValue[i] = 0;
                    }
                }
            }

            //Disable "Filter on/off" flag in Notch/low pass/high pass filters
            if (transducerType == TransucerTypeEnum.RESOLVER)
            {
                // RESOLVER keeps words 0 to 3, 36, 37 and 40 to 43; word 39 and everything from 44
                // on become 0.
                const ushort mask = 0x20C1;
                for (int i = 0; i < 104; i++)
                {
                    if (i < 4)
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else if ((i == 36) || (i == 37))
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else if (i == 38)                           //nf[0] MCP_Notch filter attenuation MCP_ASRSeqSOE.htm
                    {
                        // The AND keeps only the mask's bits: 0x30FF becomes 0x20C1 and 0x1002
                        // becomes 0.
                        drvtrdstcValue[i] = (ushort)(drvtrdstcValue[i] & mask);
                    }
                    else if (i == 40)
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else if (i == 41)
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else if ((i == 42) || (i == 43))
                    {
                        drvtrdstcValue[i] = drvtrdstcValue[i];
                    }
                    else
                    {
                        drvtrdstcValue[i] = 0;
                    }
                }
            }
            // The result is always a new 104-word array; the input array is never changed.
            return drvtrdstcValue;
        }

      
    }
}
