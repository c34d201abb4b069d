/*
 * Moves drive parameters between an axis and XML files, in both directions. The constructor
 * installs LoadParameters as the wait dialog's Method. When it runs, it reads the Param elements
 * of the file at FilePath, parses each value into a clone of the matching entry and writes it to
 * the axis (or, offline, into the local entries), all between entering and leaving cnfmod. The
 * static Save and Create methods go the other way: they walk the axis's object list, turn each
 * accepted entry into a Param or InitCmd element through a per-format helper, rewrite the
 * drvtrdstc transducer elements and then move groups of nodes into a fixed order. GetDataValue and
 * the GetHexString overloads encode values as hex text for InitCmd Data, and Message, MessageTitle
 * and Image carry the outcome of the load's current check back to the dialog.
 */
using log4net;
using Valrolor;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.DriveManager.Service;
using Valrolor.DriveManager.View;
using Valrolor.IO.CANopen;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using Valrolor.Parser;
using System.Globalization;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    /// <summary>
    /// Derives from WaitDialogViewModel so the load can run as the dialog's Method; the static
    /// builders need no instance and take the IAxisDataService to read from as a parameter.
    /// </summary>
    internal class ConfigurationHandler : WaitDialogViewModel
    {
        /// <summary>
        /// Shared by all instances; LoadParameters reports unknown parameter IDs and failed writes
        /// through it instead of throwing.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("ConfigurationTool");
        /// <summary>
        /// Static, so it holds only the delegate from the most recent constructor call; each
        /// instance still gets its own loader because Method is assigned from it right after,
        /// capturing that instance's delegate.
        /// </summary>
        private static WaitDialogMethod confingParams;
        /// <summary>
        /// Resolved once per instance and then pointed at the constructor's axis; every entry
        /// lookup, Read, ReadUpdated and Write in LoadParameters goes through it.
        /// </summary>
        private IAxisDataService axisDataService;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="axis"></param>
        public ConfigurationHandler(DriveAxis axis) : base(DialogTypeEnum.TransferFiles)
        {
            // The delegate always reports true; a failure inside LoadParameters reaches the caller
            // only as an exception out of the delegate, never as a false result.
            confingParams = delegate ()
            {
                this.LoadParameters();
                return true;
            };
            // FilePath is not set here, so callers must assign it before the base class invokes
            // Method, because LoadParameters loads that path first.
            Method = confingParams;
            axisDataService = ServiceLocator.Resolve<IAxisDataService>();
            axisDataService.Axis = axis;
            // Cleared because LoadParameters sets Message, MessageTitle and Image only when the
            // rated-current check fires; an empty Message after the run means no warning or error
            // was produced.
            this.Message = string.Empty;
            this.MessageTitle = string.Empty;
            this.Image = MessageBoxImage.None;
        }

        public AbstractViewModel Owner { get; set; }

        /// <summary>
        /// The file path.
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// Filled from UIStrings resources by the maxCurrent comparison in LoadParameters, together
        /// with MessageTitle and Image.
        /// </summary>
        public string Message { get; set; }
        public string MessageTitle { get; set; }
        public MessageBoxImage Image { get; set; }

        /// <summary>
        /// Load a parameter file to the drive.
        /// </summary>
        public void LoadParameters()
        {
            // Works in three phases: load the XML and derive the aug2000 flag from the firmware
            // version text; apply every Param element in file order inside a try whose finally
            // leaves cnfmod; then log the IDs whose writes failed.
            XmlDocument doc = new XmlDocument();
            // With no resolver, references to external DTDs or entities in the file are not
            // fetched during Load.
            doc.XmlResolver = null;
            // Set only in the offline branch, where it holds the drvtrdstc entry so that later
            // "Set Interface" Params can patch words of its array.
            ODEntry maxCurrentEntry = null;
            // Holds a clone carrying the file's maxCurrent value; it stays null until the
            // maxCurrent Param has been seen, and the rated-current check is skipped while it is
            // null.
            ODEntry maxCurrentEntryMother = null;
            // Throws for a missing file or malformed XML; this happens before cnfmod is written,
            // so a bad file leaves the drive's configuration mode untouched.
            doc.Load(FilePath);
            // Every later firmware test in this method is a substring Contains on this text; no
            // version number is ever parsed.
            var ver = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();

            // DRM-270 disallow length > 10 in motorName or axisName for aug2000 cards
            bool aug2000 = false;
            // Set when the motorSensorType Param is processed and written back after Cap_th[1] and
            // sensorTemperatureFault. If those Params come before motorSensorType in the file, the
            // value written back is still 0.
            ushort motorSensorTypeVal = 0;
            // Example: a version text containing both "dm2020" and "2.0.8" sets aug2000; any text
            // holding both substrings qualifies, wherever they occur in it.
            if (ver.Contains("dm2020"))
            {
                if (ver.Contains("2.0.7") || ver.Contains("2.0.8"))
                {
                    aug2000 = true;
                }
            }
            // A separate if rather than an else-if of the dm2020 test; the dr2020 test below runs
            // only when "di2020" is absent.
            if (ver.Contains("di2020"))
            {
                if (ver.Contains("1.0.0") || ver.Contains("1.0.1") || ver.Contains("1.0.2"))
                {
                    aug2000 = true;
                }
            }
            else if (ver.Contains("dr2020"))
            {
                if (ver.Contains("1.0.0") || ver.Contains("1.0.1") || ver.Contains("1.0.2"))
                {
                    aug2000 = true;
                }
            }

            // Collects IDs whose Write returned false; they are logged only after the loop, so one
            // failed write does not stop the remaining parameters.
            List<string> errorList = new List<string>();

            //try to write cnfmod
            ODEntry cnfmodEntry = this.axisDataService.GetODEntry("cnfmod");
            // cnfmod is entered only when the axis has that entry, and the finally block repeats
            // the same null test, so the mode is left only if it was entered.
            if (cnfmodEntry != null)
            {
                this.axisDataService.Write("cnfmod", (byte)1); // enter cnf mode
            }
            // The finally guarantees the exit write to cnfmod even when a Param throws, for
            // example on non-numeric motorSensorType text in Convert.ToUInt16 or on a failed
            // unboxing cast.
            try
            {
            // GetElementsByTagName finds Param elements at any depth, in document order, so the
            // file's order is the order of the writes; that order matters for maxCurrent and
            // motorSensorType.
            foreach (XmlElement param in doc.GetElementsByTagName("Param"))
            {
                // GetAttribute returns an empty string, not null, when the attribute is absent, so
                // a Param without a value attribute passes "" to setStringValue.
                string id = param.GetAttribute("ID");
                string value = param.GetAttribute("value");
                ODEntry entry = this.axisDataService.GetODEntry(id);
                // Unknown IDs are logged and skipped without entering errorList, so they never
                // appear in the "Error downloading object" lines.
                if (entry == null)
                {
                    log.Error("Parameter \"" + id + "\" not found");
                    continue;
                }
                // The clone receives the file text through setStringValue while entry keeps the
                // axis's own value; the drvtrdstc branch below needs both side by side.
                ODEntry newEntry = (ODEntry)entry.Clone();
                // Skipped on load, just as the save methods leave these two IDs out of the files
                // they build.
                if (newEntry.ID.Equals("analog_out3_offset") || newEntry.ID.Equals("analog_out3_gain"))
                {
                    continue;
                }
                // The file's maxCurrent is parked in maxCurrentEntryMother and the text "1000" is
                // parsed and written in its place. The real value is written only after
                // motorRatedCurrent or gridRatedCurrent passes the check further down.
                if (newEntry.ID.Equals("maxCurrent"))
                {
                    maxCurrentEntryMother = (ODEntry)entry.Clone();
                    maxCurrentEntryMother.setStringValue(value);
                    value = "1000";
                }
                if (aug2000)
                {
                    // DRM-270 disallow length > 10 in motorName or axisName for aug2000 cards
                    if (newEntry.ID.Equals("motorName") || newEntry.ID.Equals("axisName"))
                    {
                        // Example: a 14-character axisName is cut to its first 10 characters
                        // before parsing; names of 10 characters or fewer pass unchanged.
                        if (value.Length > 10)
                        {
                            value = value.Substring(0, 10);
                        }
                        newEntry.setStringValue(value);
                    }
                }
                // This setValue changes the motorSensorType entry held by the axis object, not the
                // clone being written, and it happens before Res_th[0] itself is written.
                if (newEntry.ID.Equals("Res_th[0]"))
                {
                    // DRM-429 set motorSensorType to 0 if we have a resolver
                    this.axisDataService.Axis.OD.findObject("motorSensorType").setValue(0);
                    newEntry.setStringValue(value);
                }
                // Convert.ToUInt16 throws for text that is not a number or lies outside 0–65535,
                // such as "70000"; the exception leaves the loop and the finally still closes
                // cnfmod.
                if (newEntry.ID.Equals("motorSensorType"))
                {
                    motorSensorTypeVal = Convert.ToUInt16(value);
                }
                // Runs only when the version text contains "ds2020"; the remembered
                // motorSensorType value is restored straight after Cap_th[1] is parsed, so the
                // restore follows it.
                if (newEntry.ID.Equals("Cap_th[1]") && ver.Contains("ds2020"))
                {
                    // DRM-429  write this...
                    newEntry.setStringValue(value);
                    // ... and write this ONLY for ds2x20 _AFTER_ Cap_th[1]! (or the motorSensorType goes 0 again!)
                    this.axisDataService.Axis.OD.findObject("motorSensorType").setValue(motorSensorTypeVal);
                }
                // The same restore as for Cap_th[1], but for every firmware version.
                if (newEntry.ID.Equals("sensorTemperatureFault"))
                {
                    newEntry.setStringValue(value);
                    this.axisDataService.Axis.OD.findObject("motorSensorType").setValue(motorSensorTypeVal);
                }
                // Only drvtrdstc takes this path; every other ID is parsed in the else branch.
                // ReadUpdated runs before entry.getValue(), so sourceStructure is taken after that
                // call, while newStructure holds the file's words.
                if (newEntry.ID.Equals("drvtrdstc"))
                {
                    this.axisDataService.ReadUpdated(id);
                    newEntry.setStringValue(value);
                    ushort[] sourceStructure = (ushort[])entry.getValue();
                    ushort[] newStructure = (ushort[])newEntry.getValue();
                    // Words 100–103 of the array returned by newEntry.getValue() are overwritten
                    // with those from entry; SaveConfiguration and CreateConfigurationScheleton
                    // leave these same positions out of the files they write.
                    newStructure[100] = sourceStructure[100];
                    newStructure[101] = sourceStructure[101];
                    newStructure[102] = sourceStructure[102];
                    newStructure[103] = sourceStructure[103];
                    // More than 104 words means a second block exists. Words 204–207 are words
                    // 100–103 of that block (104 + 100), and 308–311 those of a third block (208 +
                    // 100), reached only when the length exceeds 208.
                    if (newStructure.Length > 104)
                    {
                        // For versions containing ds2020, dr2020 or di2020, only the first block's
                        // words 100–103 are copied, and the later blocks keep the file's values.
                        if (!ver.Contains("ds2020") && !ver.Contains("dr2020") && !ver.Contains("di2020"))
                        {
                            newStructure[204] = sourceStructure[204];
                            newStructure[205] = sourceStructure[205];
                            newStructure[206] = sourceStructure[206];
                            newStructure[207] = sourceStructure[207];
                            if (newStructure.Length > 208)
                            {
                                newStructure[308] = sourceStructure[308];
                                newStructure[309] = sourceStructure[309];
                                newStructure[310] = sourceStructure[310];
                                newStructure[311] = sourceStructure[311];
                            }
                        }
                    }
                }
                else
                {
                    // Every ID except drvtrdstc gets its file text parsed here, including IDs
                    // already parsed by one of the ifs above.
                    newEntry.setStringValue(value);
                }

                // The handler timeout is raised to 10000 while this Param is written and set back
                // to 1500 at the end of the iteration. Contains also matches indexed IDs such as
                // Res_th[0] or drvtrdstc[5].
                if (newEntry.ID.Contains("drvtrdstc") ||
                    newEntry.ID.Equals("drvtrdtyp") ||
                    newEntry.ID.Contains("Res_th") ||
                    newEntry.ID.Contains("Cap_th") ||
                    newEntry.ID.Equals("motorSensorType"))
                    this.axisDataService.Axis.Handler.Timeout = 10000;


                // Offline, nothing is written to the drive; values go into the axis's entries with
                // setValue.
                if (App.IsOffline)
                {
                    // Despite its name, maxCurrentEntry holds the drvtrdstc entry here, so a
                    // drvtrdstc Param must come before the "Set Interface" Params that patch its
                    // array.
                    if (newEntry.ID.Equals("drvtrdstc")) maxCurrentEntry = entry;
                    // The notes match those CreateTransducersSequence writes for interfaces 1 and
                    // 2 with a real type; the drvtrdtyp value lands in word 104 or 208, the first
                    // word of the second or third block.
                    if (param.GetAttribute("note").Equals("Set Interface 1"))
                    {
                        ushort[] array = (ushort[])maxCurrentEntry.getValue();
                        // getValue must box an sbyte for this unboxing to succeed; the cast to
                        // ushort then sign-extends, so -1 is stored as 65535.
                        array[104] = (ushort)(sbyte)newEntry.getValue();
                    }
                    else if (param.GetAttribute("note").Equals("Set Interface 2"))
                    {
                        ushort[] array = (ushort[])maxCurrentEntry.getValue();
                        array[208] = (ushort)(sbyte)newEntry.getValue();
                    }
                    else
                        entry.setValue(newEntry.getValue());
                }
                else
                {
                    // On the listed configurations, drvtrdnum is neither written nor recorded as
                    // an error. The continue skips the rest of the iteration, which leaves the
                    // timeout alone because drvtrdnum never raises it.
                    if (newEntry.ID.Equals("drvtrdnum"))
                    {
                        if (axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
                            axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
                             axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
                             axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DE2020 ||
                            axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS)
                        {
                            continue;
                        }
                    }
                    // A false result records the ID and skips the current check, which runs only
                    // after a successful rated-current write.
                    if (!axisDataService.Write(id, newEntry.getValue()))
                    {
                        errorList.Add(newEntry.ID);
                    }
                    else if ((newEntry.ID.Equals("motorRatedCurrent") || newEntry.ID.Equals("gridRatedCurrent")) && maxCurrentEntryMother != null)
                    {
                        // The check needs maxCurrentEntryMother, so maxCurrent must come before
                        // the rated-current Param in the file. The casts unbox, so getValue must
                        // return a UInt32 and ReadUpdated a boxed float; otherwise an
                        // InvalidCastException is thrown.
                        UInt32 val = (UInt32)newEntry.getValue();
                        // Worked example: driveCurrentPeak 10.0 divided by √2 is 7.0711, rounded
                        // to 7.07. With val 5000 it is divided by 5.0 to give 1.414, then
                        // multiplied by 1000 to give 1414. A maxCurrent of 1500 exceeds that, so a
                        // message is set.
                        double driveCurrent = (float)axisDataService.ReadUpdated("driveCurrentPeak");
                        driveCurrent /= Math.Sqrt(2);
                        driveCurrent = Math.Round(driveCurrent, 2);
                        // A val of 0 divides by 0.0 and gives positive infinity, so the comparison
                        // below is false and maxCurrent is written without a message.
                        driveCurrent /= (val / 1000.0);
                        driveCurrent *= 1000; //convert to mRMS
                        ushort maxCurrent = (ushort)maxCurrentEntryMother.getValue();
                        //ds2020 doesnt check versions
                        SoftwareVersion minVer = new SoftwareVersion(1, 0, 6);
                        //if current is bigger than or equal to the 100% of rated current
                        if (maxCurrent > driveCurrent)
                        {
                            // Reached only when maxCurrent is strictly greater; an equal value
                            // takes the else branch and is written without a message. Here the
                            // listed configurations and DP drives at 1.0.6 or later still get the
                            // file's maxCurrent, with a warning. Any other drive gets an error
                            // message and no second write, so the last maxCurrent value this
                            // method wrote stays 1000.
                            if (axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DI2020 ||
                                axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DR2020 ||
                                axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.DS2020 ||
                                axisDataService.Axis.SWVersion.Configuration == SoftwareConfiguration.PUMP_DS ||
                                      (axisDataService.Axis.DriveVersion == DriveVersionEnum.DP && axisDataService.Axis.SWVersion >= minVer))
                            {
                                this.Message = UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent;
                                this.MessageTitle = UIStrings.dlgWarning;
                                this.Image = MessageBoxImage.Exclamation;
                                // The parked clone is written under its own ID; this is the point
                                // where the file's maxCurrent reaches the drive.
                                axisDataService.Write(maxCurrentEntryMother.ID, maxCurrentEntryMother.getValue());
                            }
                            else
                            {
                                // Only the message fields change on this path; maxCurrent is not
                                // written again.
                                this.Message = UIStrings.dlgMotorCurrentIsBiggerThanDriveCurrent_VerLess_106;
                                this.MessageTitle = UIStrings.DlgError;
                                this.Image = MessageBoxImage.Error;
                            }

                        }
                        else
                            axisDataService.Write(maxCurrentEntryMother.ID, maxCurrentEntryMother.getValue());

                    }
                }

                // Restores the normal timeout for the same IDs that raised it before the write.
                if (newEntry.ID.Contains("drvtrdstc") ||
                    newEntry.ID.Equals("drvtrdtyp") ||
                    newEntry.ID.Contains("Res_th") ||
                    newEntry.ID.Contains("Cap_th") ||
                    newEntry.ID.Equals("motorSensorType"))
                    this.axisDataService.Axis.Handler.Timeout = 1500;
            }
            }
            finally
            {
            //close cnfmod
            if (cnfmodEntry != null)
            {
                // Runs after normal completion and after an exception alike; its Write result is
                // not checked.
                this.axisDataService.Write("cnfmod", (byte)0); // exit cnf mode
            }
            }

            // Reached only if the loop finished. After an exception the finally still runs, but
            // this logging is skipped and the exception goes on to the caller.
            foreach (string id in errorList)
            {
                log.Error("Error downloading object : " + id);
            }

        }

        /// <summary>
        /// Serialize the parameter from the drive to a file.
        /// </summary>
        /// <param name="axisDataService"></param>
        /// <returns></returns>
        public static XmlDocument SaveFactory(IAxisDataService axisDataService)
        {
            // Builds a Configuration document with FirmwareVersion and DriveSize ID attributes and
            // one Param per entry that UpdateAndAppendFactoryEntry accepts, with no transducer
            // rewriting or reordering afterwards.
            XmlDocument doc = new XmlDocument();

            // Setup DOM for Configuration XML
            // Create the "Declaration"
            XmlNode dec = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            // CreateNode with XmlDeclaration and empty names yields a version 1.0 declaration with
            // no encoding or standalone value; it is appended before the root element so it heads
            // the document.
            doc.AppendChild(dec);

            // Create root "Configuration" element
            XmlElement configuration = doc.CreateElement("Configuration");
            doc.AppendChild(configuration);

            XmlElement fwVersion = doc.CreateElement("FirmwareVersion");
            XmlAttribute attVersion = doc.CreateAttribute("ID");
            // The firmware text is stored as an ID attribute, not as element text; LoadParameters
            // reads only Param elements, so these header elements are not read back.
            attVersion.Value = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            fwVersion.Attributes.Append(attVersion);
            configuration.AppendChild(fwVersion);

            XmlElement drvSize = doc.CreateElement("DriveSize");
            XmlAttribute attSize = doc.CreateAttribute("ID");
            attSize.Value = (string)axisDataService.Axis.OD.findObject("drvsizdsc").getValue();
            drvSize.Attributes.Append(attSize);
            configuration.AppendChild(drvSize);

            XmlElement parameters = doc.CreateElement("Parameters");
            configuration.AppendChild(parameters);
            List<ODEntry> AllObj = axisDataService.Axis.OD.GetObjectList();
            // Sort uses ODEntry's default comparison, which decides the order of the Params in the
            // file.
            AllObj.Sort();
            foreach (ODEntry entry in AllObj)
            {
                // An entry with sub-entries is represented only by its sub-entries; the parent
                // itself is never passed to the helper.
                if (entry.hasSubEntries())
                {
                    foreach (ODSubEntry subEntry in entry.subNodes)
                    {
                        XmlElement child = UpdateAndAppendFactoryEntry(axisDataService, subEntry, doc);
                        // The helper returns null for entries it filters out, so only accepted
                        // entries are appended.
                        if (child != null)
                        {
                            parameters.AppendChild(child);
                        }
                    }
                }
                else
                {
                    XmlElement child = UpdateAndAppendFactoryEntry(axisDataService, entry, doc);
                    if (child != null)
                    {
                        parameters.AppendChild(child);
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Serialize the parameter from the drive to a file.
        /// </summary>
        /// <param name="axisDataService"></param>
        public static XmlDocument  SaveConfiguration(IAxisDataService axisDataService)
        {
            // Produces the user configuration file. First come the header and the SAVED entries
            // through UpdateAndAppendEntry. Then the drvtrdstc Params are rewritten and
            // interface-reset Params inserted, and finally five groups of Params are moved after
            // or before anchor Params. driveVer feeds Transducer.generateFileValue in the
            // single-array form.
            DriveVersionEnum driveVer = axisDataService.Axis.DriveVersion;

            XmlDocument doc = new XmlDocument();

            // Setup DOM for Configuration XML
            // Create the "Declaration"
            XmlNode dec = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            doc.AppendChild(dec);

            // Create root "Configuration" element
            XmlElement configuration = doc.CreateElement("Configuration");
            doc.AppendChild(configuration);

            XmlElement fwVersion = doc.CreateElement("FirmwareVersion");
            XmlAttribute attVersion = doc.CreateAttribute("ID");
            attVersion.Value = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            fwVersion.Attributes.Append(attVersion);
            configuration.AppendChild(fwVersion);

            XmlElement drvSize = doc.CreateElement("DriveSize");
            XmlAttribute attSize = doc.CreateAttribute("ID");
            attSize.Value = (string)axisDataService.Axis.OD.findObject("drvsizdsc").getValue();
            drvSize.Attributes.Append(attSize);
            configuration.AppendChild(drvSize);

            // Loop through our list of parameters and append their XmlElements to our new XmlDocument
            XmlElement parameters = doc.CreateElement("Parameters");
            configuration.AppendChild(parameters);
            // The same sorted object list as SaveFactory, so both files list parameters in the
            // same order before the moves.
            List<ODEntry> AllObj = axisDataService.Axis.OD.GetObjectList();
            AllObj.Sort();
            foreach (ODEntry entry in AllObj)
            {
                // The analog_out3 pair is dropped both as entries and as sub-entries, matching
                // LoadParameters, which skips them on load.
                if (entry.ID.Equals("analog_out3_offset") || entry.ID.Equals("analog_out3_gain"))
                {
                    continue;
                }
                else if (entry.hasSubEntries())
                {
                    foreach (ODSubEntry subEntry in entry.subNodes)
                    {
                        if (subEntry.ID.Equals("analog_out3_offset") || subEntry.ID.Equals("analog_out3_gain")) { continue; }
                        // These twelve words, 100–103 of each 104-word block, are the ones
                        // LoadParameters copies from the axis instead of the file, so they never
                        // appear as per-word Params.
                        if (subEntry.ID.Equals("drvtrdstc[100]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[101]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[102]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[103]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[204]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[205]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[206]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[207]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[308]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[309]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[310]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[311]")) continue;
                        {
                            XmlElement child = UpdateAndAppendEntry(axisDataService, subEntry, doc);
                            if (child != null)
                            {
                                parameters.AppendChild(child);
                            }
                        }
                    }
                }
                else
                {
                    XmlElement child = UpdateAndAppendEntry(axisDataService, entry, doc);
                    if (child != null)
                    {
                        parameters.AppendChild(child);
                    }
                }

            }

            /*  DRM-413 (aka DRM-16) DriveTransducerType must always be the first transducer parameter. */
            if (axisDataService.Axis.OD.findObject("drvtrdstc[0]") == null)
            {
                // The three defaults are replaced only when a drvtrdstc Param is found; otherwise
                // step 3 sees NO_TRANSDUCER everywhere and adds nothing.
                XmlNode drvTrsdcrStr = null;
                Transducer drvTrdcr101 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                Transducer drvTrdcr169 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                Transducer drvTrdcr237 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                //step 1: find drvtrdstc nodes
                foreach (XmlNode node in doc.GetElementsByTagName("Param"))
                {
                    if (node.Attributes != null)
                    {
                        if (node.Attributes.Count != 0)
                        {
                            // Assumes every Param with attributes has an ID attribute, which holds
                            // for those built by UpdateAndAppendEntry.
                            if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                            {
                                drvTrsdcrStr = node;

                                string param = node.Attributes.GetNamedItem("ID").Value;
                                string value = (string)node.Attributes.GetNamedItem("value").Value;

                                // The Transducer objects are built from entry.getValue(), the
                                // value held by the axis's entry, not from the parsed clone.
                                ODEntry entry = axisDataService.Axis.OD.findObject(param);
                                ODEntry newEntry = ((ODEntry)entry.Clone());
                                newEntry.setStringValue(value);

                                //parse into class
                                ushort[] structure = (ushort[])entry.getValue();
                                drvTrdcr101 = new Transducer(structure, 0);

                                string resultValue;
                                // More than 104 words means three blocks, and the value attribute
                                // becomes the three generateFileValue texts joined by ", ";
                                // otherwise only the first block's text is kept.
                                if (structure.Length > 104)
                                {
                                    drvTrdcr169 = new Transducer(structure, 1);
                                    drvTrdcr237 = new Transducer(structure, 2);

                                    resultValue = drvTrdcr101.generateFileValue(driveVer) +
                                        ", " + drvTrdcr169.generateFileValue(driveVer) +
                                        ", " + drvTrdcr237.generateFileValue(driveVer);
                                }
                                else
                                {
                                    resultValue = drvTrdcr101.generateFileValue(driveVer);
                                }
                                node.Attributes.GetNamedItem("value").Value = resultValue;
                            }
                        }
                    }
                }
                //step 2: create drvtrdtyp elems for interfaces
                List<Transducer> transducers = new List<Transducer>();
                // Builds three reset pairs for interfaces 0, 1 and 2; each pair is a drvtrdnum
                // Param with value n+1 followed by a drvtrdtyp Param with NO_TRANSDUCER.
                for (int i = 0; i < 3; i++)
                {
                    transducers.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, i));
                }
                List<XmlElement> interfaceCfg = CreateTransducersSequence(doc, transducers);
                // Every element goes in just before the same drvtrdstc node, so list order is
                // kept: drvtrdnum 1, reset 0, drvtrdnum 2, reset 1, drvtrdnum 3, reset 2, then
                // drvtrdstc.
                foreach (XmlElement node in interfaceCfg)
                {
                    if (drvTrsdcrStr != null)
                    {
                        drvTrsdcrStr.ParentNode.InsertBefore(node, drvTrsdcrStr);
                    }
                }
                //step 3: create drvtrdstc elems for interfaces
                List<Transducer> drvTransducers = new List<Transducer>();
                // Only the two transducer types tested here get a select-and-set pair after the
                // structure. Inserting [1] and then [0] after the same node yields drvtrdstc,
                // drvtrdnum, drvtrdtyp.
                if (drvTrdcr101.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr101.Type == TransucerTypeEnum.ENDAT22)
                {
                    drvTransducers.Add(drvTrdcr101);
                    List<XmlElement> drvTrsdcr = CreateTransducersSequence(doc, drvTransducers);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
                List<Transducer> drvTransducers2 = new List<Transducer>();
                // Each later block's pair is also inserted directly after drvtrdstc, ahead of the
                // earlier pairs. With all three matching, the order is drvtrdstc, third pair,
                // second pair, first pair.
                if (drvTrdcr169.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr169.Type == TransucerTypeEnum.ENDAT22)
                {
                    drvTransducers2.Add(drvTrdcr169);
                    List<XmlElement> drvTrsdcr = CreateTransducersSequence(doc, drvTransducers2);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
                List<Transducer> drvTransducers3 = new List<Transducer>();
                if (drvTrdcr237.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr237.Type == TransucerTypeEnum.ENDAT22)
                {
                    drvTransducers3.Add(drvTrdcr237);
                    List<XmlElement> drvTrsdcr = CreateTransducersSequence(doc, drvTransducers3);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
            }
            else
            {
                // Per-word form: the three 104-word arrays start as zeros and are replaced by
                // generateFileValue results below.
                ushort[] drvtrdstc101 = new ushort[104];
                ushort[] drvtrdstc169 = new ushort[104];
                ushort[] drvtrdstc237 = new ushort[104];

                // local structure since we want to cancel the changes if present.
                ushort[] local = new ushort[312];

                // get the configuration from drive
                for (int i = 0; i < 312; i++)
                {
                    // Words whose sub-entry is missing stay 0 in local; on an axis with a single
                    // block, for example, indices 104–311 are all 0.
                    ODEntry drvtrdstc = axisDataService.Axis.OD.findObject("drvtrdstc[" + i + "]");
                    if (drvtrdstc != null)
                    {
                        // An unboxing cast, so each sub-entry must return a boxed ushort.
                        local[i] = (ushort)drvtrdstc.getValue();
                    }
                }

                // compute automatic value according to type
                ushort[] mydata = new ushort[104];
                // mydata is reused for every block; this works because generateFileValue copies
                // its input into a fresh array and returns that.
                Array.Copy(local, 0, mydata, 0, 104);
                drvtrdstc101 = generateFileValue(mydata);

                // An existing drvtrdstc[104] marks a second block and drvtrdstc[208] a third; the
                // combined array's length (104, 208 or 312) follows from these tests.
                if (axisDataService.Axis.OD.findObject("drvtrdstc[104]") != null)
                {
                    Array.Copy(local, 104, mydata, 0, 104);
                    drvtrdstc169 = generateFileValue(mydata);
                    if (axisDataService.Axis.OD.findObject("drvtrdstc[208]") != null)
                    {
                        Array.Copy(local, 208, mydata, 0, 104);
                        drvtrdstc237 = generateFileValue(mydata);

                        // put back value in copy
                        ushort[] tgt = new ushort[312];
                        // Concatenates the blocks: the second starts at 104 and the third at 208,
                        // so position n in tgt matches sub-entry drvtrdstc[n]. The name
                        // drvtrdstc101 is then reused for the full array.
                        drvtrdstc101.CopyTo(tgt, 0);
                        drvtrdstc169.CopyTo(tgt, drvtrdstc101.Length);
                        drvtrdstc237.CopyTo(tgt, drvtrdstc101.Length + drvtrdstc169.Length);
                        drvtrdstc101 = tgt;
                    }
                    else
                    {
                        // put back value in copy
                        ushort[] tgt = new ushort[208];
                        drvtrdstc101.CopyTo(tgt, 0);
                        drvtrdstc169.CopyTo(tgt, drvtrdstc101.Length);
                        drvtrdstc101 = tgt;
                    }
                }
                else
                {
                    // put back value in copy
                    ushort[] tgt = new ushort[104];
                    drvtrdstc101.CopyTo(tgt, 0);
                    drvtrdstc101 = tgt;
                }
                // Removes per-word Params at 100–103, 204–207 and 308–311 and sets every other one
                // to its recomputed word, so the file holds generateFileValue's output instead of
                // the values read from the axis.
                foreach (XmlNode node in doc.GetElementsByTagName("Param"))
                {
                    if (node.Attributes != null)
                    {
                        // remove the transducers
                        if (node.Attributes.Count != 0)
                        {
                            string param = node.Attributes.GetNamedItem("ID").Value;
                            if (param.Contains("drvtrdstc["))
                            {
                                // Splitting on both brackets turns "drvtrdstc[37]" into
                                // "drvtrdstc", "37" and "", so element 1 is the word number.
                                string strValue = param.Split('[', ']')[1];
                                int value = Int32.Parse(strValue);
                                if ((value >= 100 && value <= 103) || (value >= 204 && value <= 207) || (value >= 308 && value <= 311))
                                {
                                    node.ParentNode.RemoveChild(node);
                                }
                                else
                                {
                                    //store the transducer type
                                    value = drvtrdstc101[Int32.Parse(strValue)];
                                    // Stored as decimal text; a word value of 513 becomes "513".
                                    node.Attributes.GetNamedItem("value").Value = value.ToString();
                                }
                            }
                        }
                    }
                }

                //create a consistent set of interfaces
                XmlNode drvTrsdcrStr = null;
                // Finds the drvtrdstc[0] Param, the first word, so the reset pairs can go before
                // the whole per-word run; if it is missing, nothing is inserted.
                foreach (XmlNode node in doc.GetElementsByTagName("Param"))
                {
                    if (node.Attributes != null)
                    {
                        if (node.Attributes.Count != 0)
                        {
                            if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc[0]"))
                            {
                                drvTrsdcrStr = node;

                            }

                        }
                    }
                }
                // Unlike the single-array branch, no per-block select-and-set pairs follow the
                // structure here.
                List<Transducer> transducers = new List<Transducer>();
                for (int i = 0; i < 3; i++)
                {
                    transducers.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, i));
                }
                List<XmlElement> interfaceCfg = CreateTransducersSequence(doc, transducers);
                foreach (XmlElement node in interfaceCfg)
                {
                    if (drvTrsdcrStr != null)
                    {
                        drvTrsdcrStr.ParentNode.InsertBefore(node, drvTrsdcrStr);
                    }
                }
            }

            // Move drvTrdtyp to follow sensorSelectionCode
            XmlNode node2 = null;
            // Moves sensorSelectionCode after the last Param in document order whose ID is
            // drvtrdtyp or contains drvtrdstc, which after the steps above is the last transducer
            // Param.
            LinkedList<XmlNode> senCodeList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.Equals("sensorSelectionCode"))
                        {
                            // AddFirst reverses the collected order, and each InsertAfter on the
                            // same anchor reverses it again, so moved nodes keep their relative
                            // order: A, B collected become anchor, A, B.
                            senCodeList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                            node.Attributes.GetNamedItem("ID").Value.Contains("drvtrdstc"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in senCodeList)
            {
                if (node2 != null)
                {
                    node.ParentNode.RemoveChild(node);
                    node2.ParentNode.InsertAfter(node, node2);
                }
            }

            // Move AUX Inputs to follow drvTrdTyp
            node2 = null;
            // Uses the same anchor test, which sensorSelectionCode does not match, so the aux
            // selects land right after the anchor and ahead of it: anchor, aux1, aux2,
            // sensorSelectionCode.
            LinkedList<XmlNode> auxList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select") ||
                            node.Attributes.GetNamedItem("ID").Value.Equals("aux2_in_select"))
                        {
                            auxList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                            node.Attributes.GetNamedItem("ID").Value.Contains("drvtrdstc"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in auxList)
            {
                if (node2 != null)
                {
                    node.ParentNode.RemoveChild(node);
                    node2.ParentNode.InsertAfter(node, node2);
                }
            }

            // Move filterType parameters to follow pole 6
            node2 = null;
            // The filterType* Params go after poleDump[6] in their original relative order; with
            // no poleDump[6] Param they stay where they are.
            LinkedList<XmlNode> filterList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.StartsWith("filterType"))
                        {
                            filterList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("poleDump[6]"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in filterList)
            {
                if (node2 != null)
                {
                    node.ParentNode.RemoveChild(node);
                    node2.ParentNode.InsertAfter(node, node2);
                }
            }

            // Reorder the follow error window to be before the feed forwards
            node2 = null;
            // InsertBefore with a list built by AddFirst reverses the feed* Params: A, B, C in
            // document order end up as C, B, A directly before followingErrorWindow.
            LinkedList<XmlNode> feedForwardList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.StartsWith("feed"))
                        {
                            feedForwardList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("followingErrorWindow"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in feedForwardList)
            {
                if (node2 != null)
                {
                    node.ParentNode.RemoveChild(node);
                    node2.ParentNode.InsertBefore(node, node2);
                }
            }
            
            // DRM-566
            node2 = null;
            // Params whose IDs start with locpdrmapnum or locpdtmapnum are moved after
            // locpdtmap[15], keeping their original relative order.
            LinkedList<XmlNode> brivenorList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.StartsWith("locpdrmapnum") ||
                            node.Attributes.GetNamedItem("ID").Value.StartsWith("locpdtmapnum"))
                        {
                            brivenorList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("locpdtmap[15]"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in brivenorList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }
            return doc;
        }


        /// <summary>
        /// Builds an EtherCATMailbox/CoE/InitCmds document. Each SAVED entry becomes an InitCmd
        /// with Index, SubIndex and hex Data, and the parameter commands are bracketed by cnfmod
        /// enter and exit commands. The drvtrdstc commands are then rewritten, reset commands
        /// inserted, and five groups of commands moved by their Index and SubIndex text.
        /// </summary>
        public static XmlDocument SaveConfigurationEsiStyle(IAxisDataService axisDataService)
        {
            DriveVersionEnum driveVer = axisDataService.Axis.DriveVersion;

            XmlDocument doc = new XmlDocument();

            // Setup DOM for Configuration XML
            // Create the "Declaration"
            XmlNode dec = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            doc.AppendChild(dec);

            XmlElement ecatRoot = doc.CreateElement("EtherCATMailbox");
            doc.AppendChild(ecatRoot);
            XmlElement coe = doc.CreateElement("CoE");
            ecatRoot.AppendChild(coe);
            // Create root "Configuration" element
            XmlElement configuration = doc.CreateElement("InitCmds");
            coe.AppendChild(configuration);
            List<ODEntry> AllObj = axisDataService.Axis.OD.GetObjectList();
            // Sorted as in the other save methods, so the command order before the moves follows
            // ODEntry's comparison.
            AllObj.Sort();

            // When the axis has no cnfmod entry, neither the enter nor the exit command is
            // written.
            ODEntry cnfmodEntry = axisDataService.Axis.OD.findObject("cnfmod");
            if (cnfmodEntry != null)
            {
                // The enter command is the first child of InitCmds, ahead of every parameter
                // command.
                XmlElement enter = WriteCnfMod(cnfmodEntry, (byte)1, doc);
                if (enter != null)
                {
                    configuration.AppendChild(enter);
                }
            }

            foreach (ODEntry entry in AllObj)
            {
                if (entry.ID.Equals("analog_out3_offset") || entry.ID.Equals("analog_out3_gain"))
                {
                    continue;
                }
                else if (entry.hasSubEntries())
                {
                    foreach (ODSubEntry subEntry in entry.subNodes)
                    {
                        // Here the drvtrdstc words 100–103, 204–207 and 308–311 are not filtered;
                        // the per-word pass below removes them instead.
                        if (subEntry.ID.Equals("analog_out3_offset") || subEntry.ID.Equals("analog_out3_gain")) { continue; }
                        {
                            XmlElement child = UpdateAndAppendEntryEsiStyle(axisDataService, subEntry, doc);
                            if (child != null)
                            {
                                configuration.AppendChild(child);
                            }
                        }
                    }
                }
                else
                {
                    XmlElement child = UpdateAndAppendEntryEsiStyle(axisDataService, entry, doc);
                    if (child != null)
                    {
                        configuration.AppendChild(child);
                    }
                }

            }
            if (cnfmodEntry != null)
            {
                // Appended after all parameter commands, so in the generated sequence the mode is
                // left after the values are set.
                XmlElement exit = WriteCnfMod(cnfmodEntry, (byte)0, doc);
                if (exit != null)
                {
                    configuration.AppendChild(exit);
                }
            }

            /*  DRM-413 (aka DRM-16) DriveTransducerType must always be the first transducer parameter. */
            if (axisDataService.Axis.OD.findObject("drvtrdstc[0]") == null)
            {
                XmlNode drvTrsdcrStr = null;
                Transducer drvTrdcr101 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                Transducer drvTrdcr169 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                Transducer drvTrdcr237 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
                //step 1: find drvtrdstc nodes
                foreach (XmlNode node in doc.GetElementsByTagName("InitCmd"))
                {
                    if (node.HasChildNodes)
                    {
                        foreach (XmlNode child in node.ChildNodes)
                        {
                            if (child.Name == "Index" && child.InnerText == "#x6271")
                            {

                                // The Data text is parsed into a clone, but as in
                                // SaveConfiguration the Transducer objects are built from
                                // entry.getValue().
                                string param = node.SelectSingleNode("Data").InnerText;

                                drvTrsdcrStr = node;

                                ODEntry entry = axisDataService.Axis.OD.findObject(25201,0);
                                ODEntry newEntry = ((ODEntry)entry.Clone());
                                newEntry.setStringValue(param);

                                //parse into class
                                ushort[] structure = (ushort[])entry.getValue();
                                drvTrdcr101 = new Transducer(structure, 0);

                                string resultValue;
                                if (structure.Length > 104)
                                {
                                    drvTrdcr169 = new Transducer(structure, 1);
                                    drvTrdcr237 = new Transducer(structure, 2);

                                    resultValue = drvTrdcr101.generateFileValue(driveVer) +
                                        ", " + drvTrdcr169.generateFileValue(driveVer) +
                                        ", " + drvTrdcr237.generateFileValue(driveVer);
                                }
                                else
                                {
                                    resultValue = drvTrdcr101.generateFileValue(driveVer);
                                }
                                // Replaces the command's hex Data with the generateFileValue text,
                                // joined by ", " when there are three blocks.
                                node.SelectSingleNode("Data").InnerText = resultValue;
                            }
                        }
                    }
                }
                //step 2: create drvtrdtyp elems for interfaces
                List<Transducer> transducers = new List<Transducer>();
                for (int i = 0; i < 3; i++)
                {
                    transducers.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, i));
                }
                // The same three reset pairs as the Param form, but as #x6201 and #x6202 InitCmds,
                // inserted before the 0x6271 command in list order.
                List<XmlElement> interfaceCfg = CreateTransducersSequenceForEsiStyle(doc, transducers);
                foreach (XmlElement node in interfaceCfg)
                {
                    if (drvTrsdcrStr != null)
                    {
                        drvTrsdcrStr.ParentNode.InsertBefore(node, drvTrsdcrStr);
                    }
                }
                //step 3: create drvtrdstc elems for interfaces
                List<Transducer> drvTransducers = new List<Transducer>();
                // Same insertion pattern as SaveConfiguration: each matching block's two commands
                // go directly after the structure command, so later blocks end up ahead of earlier
                // ones.
                if (drvTrdcr101.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr101.Type == TransucerTypeEnum.ENDAT22)
                {
                    drvTransducers.Add(drvTrdcr101);
                    List<XmlElement> drvTrsdcr = CreateTransducersSequenceForEsiStyle(doc, drvTransducers);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
                List<Transducer> drvTransducers2 = new List<Transducer>();
                if (drvTrdcr169.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr169.Type == TransucerTypeEnum.ENDAT22)
                {
                    drvTransducers2.Add(drvTrdcr169);
                    List<XmlElement> drvTrsdcr = CreateTransducersSequenceForEsiStyle(doc, drvTransducers2);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
                List<Transducer> drvTransducers3 = new List<Transducer>();
                if (drvTrdcr237.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr237.Type == TransucerTypeEnum.ENDAT22)
                {
                    drvTransducers3.Add(drvTrdcr237);
                    List<XmlElement> drvTrsdcr = CreateTransducersSequenceForEsiStyle(doc, drvTransducers3);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
            }
            else
            {
                // Per-word form, mirroring SaveConfiguration: read up to 312 words, recompute each
                // block with generateFileValue and concatenate the results.
                XmlNode drvTrsdcrStr = null;
                ushort[] drvtrdstc101 = new ushort[104];
                ushort[] drvtrdstc169 = new ushort[104];
                ushort[] drvtrdstc237 = new ushort[104];

                // local structure since we want to cancel the changes if present.
                ushort[] local = new ushort[312];

                // get the configuration from drive
                for (int i = 0; i < 312; i++)
                {
                    ODEntry drvtrdstc = axisDataService.Axis.OD.findObject("drvtrdstc[" + i + "]");
                    if (drvtrdstc != null)
                    {
                        local[i] = (ushort)drvtrdstc.getValue();
                    }
                }

                // compute automatic value according to type
                ushort[] mydata = new ushort[104];
                Array.Copy(local, 0, mydata, 0, 104);
                drvtrdstc101 = generateFileValue(mydata);

                if (axisDataService.Axis.OD.findObject("drvtrdstc[104]") != null)
                {
                    Array.Copy(local, 104, mydata, 0, 104);
                    drvtrdstc169 = generateFileValue(mydata);
                    if (axisDataService.Axis.OD.findObject("drvtrdstc[208]") != null)
                    {
                        Array.Copy(local, 208, mydata, 0, 104);
                        drvtrdstc237 = generateFileValue(mydata);

                        // put back value in copy
                        ushort[] tgt = new ushort[312];
                        drvtrdstc101.CopyTo(tgt, 0);
                        drvtrdstc169.CopyTo(tgt, drvtrdstc101.Length);
                        drvtrdstc237.CopyTo(tgt, drvtrdstc101.Length + drvtrdstc169.Length);
                        drvtrdstc101 = tgt;
                    }
                    else
                    {
                        // put back value in copy
                        ushort[] tgt = new ushort[208];
                        drvtrdstc101.CopyTo(tgt, 0);
                        drvtrdstc169.CopyTo(tgt, drvtrdstc101.Length);
                        drvtrdstc101 = tgt;
                    }
                }
                else
                {
                    // put back value in copy
                    ushort[] tgt = new ushort[104];
                    drvtrdstc101.CopyTo(tgt, 0);
                    drvtrdstc101 = tgt;
                }

                // Uses an index and re-queries GetElementsByTagName on each pass because nodes are
                // removed; the j-- after a removal makes the next pass visit the node that moved
                // into position j.
                for (int j = 0; j < doc.GetElementsByTagName("InitCmd").Count; j++)
                {
                    var node = doc.GetElementsByTagName("InitCmd")[j];
                    // remove the transducers
                    if (node.HasChildNodes)
                    {
                        // Index and SubIndex texts start with "#x", which is removed before hex
                        // parsing. "#x6271" becomes 25201, and SubIndex "#x26" gives 38 - 1 = 37,
                        // the word position. Every InitCmd with children, including the cnfmod
                        // commands, needs both elements for this parse to succeed.
                        int index = Int32.Parse(node.SelectSingleNode("Index").InnerText.Remove(0, 2), NumberStyles.HexNumber);
                        int value = Int32.Parse(node.SelectSingleNode("SubIndex").InnerText.Remove(0, 2), NumberStyles.HexNumber) - 1;

                        if (index == 0x6271)
                        {
                            // SubIndex #x01, which is word 0, marks where the reset commands are
                            // inserted later.
                            if (value == 0x00)
                            {
                                drvTrsdcrStr = node;
                            }
                            // Under 0x6271 only the ranges 100–103 and 204–207 are removed;
                            // 308–311 are handled under 0x6272.
                            if ((value >= 100 && value <= 103) || (value >= 204 && value <= 207))
                            {
                                node.ParentNode.RemoveChild(node); j--;
                            }
                            else
                            {
                                //store the transducer type
                                ushort data = drvtrdstc101[value];
                                // Data becomes the recomputed word in BitConverter's byte order;
                                // on a little-endian machine 0x1234 is written as "3412".
                                node.SelectSingleNode("Data").InnerText = GetHexString(data);
                            }
                            // The Comment is rewritten with the word position, for example "Set
                            // DriveTransducerStructure[37]".
                            node.SelectSingleNode("Comment").InnerText = "Set DriveTransducerStructure[" + value.ToString() + "]";
                        }
                        if (index == 0x6272)
                        {
                            // Words under 0x6272 continue the numbering from 255: SubIndex #x01
                            // gives 0 + 255 = 255, and #x36 (54) gives 53 + 255 = 308, the first
                            // word of the removed range.
                            value = value + 0xff;
                            // 308–311 correspond to SubIndex #x36 to #x39. Other positions index
                            // drvtrdstc101, which must be long enough for them, i.e. the 312-word
                            // form.
                            if ((value >= 308 && value <= 311))
                            {
                                node.ParentNode.RemoveChild(node);
                                j--;
                            }
                            else
                            {
                                //store the transducer type
                                ushort data = drvtrdstc101[value];
                                node.SelectSingleNode("Data").InnerText = GetHexString(data);
                            }
                            node.SelectSingleNode("Comment").InnerText = "Set DriveTransducerStructure[" + value.ToString() + "]";

                        }

                    }

                }              

                //create a consistent set of interfaces
                List<Transducer> transducers = new List<Transducer>();
                for (int i = 0; i < 3; i++)
                {
                    transducers.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, i));
                }
                // Inserted before the word-0 command under 0x6271; nothing is inserted if that
                // command was not found.
                List<XmlElement> interfaceCfg = CreateTransducersSequenceForEsiStyle(doc, transducers);
                foreach (XmlElement node in interfaceCfg)
                {
                    if (drvTrsdcrStr != null)
                    {
                        drvTrsdcrStr.ParentNode.InsertBefore(node, drvTrsdcrStr);
                    }
                }
                
            }

            // Filter
            XmlNode node2 = null;
            // Moves every #x606A command after the last #x6202 or #x6272 command in document
            // order; the #x6202 reset commands inserted above can serve as that anchor. The
            // comparisons are exact text matches, so the case of the hex digits must agree.
            LinkedList<XmlNode> inputFilterList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("InitCmd"))
            {
                if (node.HasChildNodes)
                {
                    if (node.SelectSingleNode("Index").InnerText == "#x606A")
                    {
                        inputFilterList.AddFirst(node);
                    }
                    else if (node.SelectSingleNode("Index").InnerText == "#x6202" || node.SelectSingleNode("Index").InnerText == "#x6272")
                    {
                        node2 = node;
                    }

                }

            }
            foreach (XmlNode node in inputFilterList)
            {
                // The same AddFirst and InsertAfter pairing as the other moves, so relative order
                // is kept.
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }
            // Move AUX Inputs to follow drvTrdTyp
            node2 = null;
            LinkedList<XmlNode> FIRList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("InitCmd"))
            {
                if (node.HasChildNodes)
                {
                    // Only SubIndex #x01 and #x02 of #x6037 are moved, to the same anchor; because
                    // they are inserted later, they end up between the anchor and the #x606A
                    // commands.
                    if (node.SelectSingleNode("Index").InnerText == "#x6037")
                    {
                        if (node.SelectSingleNode("SubIndex").InnerText == "#x01" || node.SelectSingleNode("SubIndex").InnerText == "#x02")
                        {
                            FIRList.AddFirst(node);
                        }
                    }
                    else if (node.SelectSingleNode("Index").InnerText == "#x6202" || node.SelectSingleNode("Index").InnerText == "#x6272")
                    {
                        node2 = node;
                    }
                }
            }
            foreach (XmlNode node in FIRList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }

            //FIRFilter
            node2 = null;
            LinkedList<XmlNode> firFilterList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("InitCmd"))
            {
                if (node.HasChildNodes)
                {
                    // #x62A0 commands go after the last #x62A4 command with SubIndex #x07.
                    if (node.SelectSingleNode("Index").InnerText == "#x62A0")
                    {
                        firFilterList.AddFirst(node);
                    }
                    else if(node.SelectSingleNode("Index").InnerText == "#x62A4" && node.SelectSingleNode("SubIndex").InnerText == "#x07")
                    {
                        node2 = node;
                    }
                }

            }
            foreach (XmlNode node in firFilterList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }

            // Move filterType parameters to follow pole 6
            node2 = null;
            LinkedList<XmlNode> filterList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("InitCmd"))
            {
                if (node.HasChildNodes)
                {
                    // #x6092 commands go after the last #x6065 command in document order.
                    if (node.SelectSingleNode("Index").InnerText == "#x6092")
                    {
                        filterList.AddFirst(node);
                    }
                    else if (node.SelectSingleNode("Index").InnerText == "#x6065")
                    {
                        node2 = node;
                    }
                }
            }
            foreach (XmlNode node in filterList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }

            // Reorder the follow error window to be before the feed forwards
            node2 = null;
            LinkedList<XmlNode> feedForwardList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("InitCmd"))
            {
                if (node.HasChildNodes)
                {
                    // && binds tighter than ||, so each line is one Index with SubIndex #x00.
                    // These four commands go after #x1A03 SubIndex #x08, keeping their relative
                    // order.
                    if (node.SelectSingleNode("Index").InnerText == "#x1602" && node.SelectSingleNode("SubIndex").InnerText == "#x00" ||
                        node.SelectSingleNode("Index").InnerText == "#x1603" && node.SelectSingleNode("SubIndex").InnerText == "#x00" ||
                        node.SelectSingleNode("Index").InnerText == "#x1A02" && node.SelectSingleNode("SubIndex").InnerText == "#x00" ||
                        node.SelectSingleNode("Index").InnerText == "#x1A03" && node.SelectSingleNode("SubIndex").InnerText == "#x00")
                    {
                        feedForwardList.AddFirst(node);
                    }
                    else if (node.SelectSingleNode("Index").InnerText == "#x1A03" && node.SelectSingleNode("SubIndex").InnerText == "#x08")
                    {
                        node2 = node;
                    }

                }
            }
            foreach (XmlNode node in feedForwardList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }
            return doc;
        }

        /// <summary>
        /// Builds a Configuration document like SaveConfiguration, but with only a FirmwareVersion
        /// header and entries taken unsorted through AppendEntry. Transducer handling covers only
        /// the single-array drvtrdstc form, and CurrentVersion decides whether one block or three
        /// are written.
        /// </summary>
        public static XmlDocument CreateConfigurationScheleton(IAxisDataService axisDataService, SoftwareConfiguration CurrentVersion)
        {
            DriveVersionEnum driveVer = axisDataService.Axis.DriveVersion;

            XmlDocument doc = new XmlDocument();

            // Setup DOM for Configuration XML
            // Create the "Declaration"
            XmlNode dec = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            doc.AppendChild(dec);

            // Create root "Configuration" element
            XmlElement configuration = doc.CreateElement("Configuration");
            doc.AppendChild(configuration);

            XmlElement fwVersion = doc.CreateElement("FirmwareVersion");
            XmlAttribute attVersion = doc.CreateAttribute("ID");
            attVersion.Value = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            fwVersion.Attributes.Append(attVersion);
            configuration.AppendChild(fwVersion);

            // Loop through our list of parameters and append their XmlElements to our new XmlDocument
            XmlElement parameters = doc.CreateElement("Parameters");
            configuration.AppendChild(parameters);

            // There is no Sort here, so Params follow GetObjectList's order until the moves.
            foreach (ODEntry entry in axisDataService.Axis.OD.GetObjectList())
            {
                if (entry.hasSubEntries())
                {
                    foreach (ODSubEntry subEntry in entry.subNodes)
                    {
                        // The same twelve words as in SaveConfiguration are excluded.
                        if (subEntry.ID.Equals("drvtrdstc[100]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[101]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[102]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[103]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[204]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[205]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[206]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[207]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[308]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[309]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[310]")) continue;
                        if (subEntry.ID.Equals("drvtrdstc[311]")) continue;
                        {
                            XmlElement child = AppendEntry(axisDataService, subEntry, doc);
                            if (child != null)
                            {
                                parameters.AppendChild(child);
                            }
                        }
                    }
                }
                else
                {
                    XmlElement child = AppendEntry(axisDataService, entry, doc);
                    if (child != null)
                    {
                        parameters.AppendChild(child);
                    }
                }
            }

            // DRM-447 deal with the main transducer type separately for this DP specific code...
            XmlNode drvTrsdcrStr = null;
            // If no drvtrdstc Param is found, these stay NO_TRANSDUCER and steps 2 and 3 add
            // nothing.
            Transducer drvTrdcr101 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            Transducer drvTrdcr169 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            Transducer drvTrdcr237 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            //step 1: find drvtrdstc nodes
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                        {
                            drvTrsdcrStr = node;

                            string param = node.Attributes.GetNamedItem("ID").Value;
                            string value = (string)node.Attributes.GetNamedItem("value").Value;

                            ODEntry entry = axisDataService.Axis.OD.findObject(param);
                            ODEntry newEntry = ((ODEntry)entry.Clone());
                            newEntry.setStringValue(value);

                            //parse into class
                            ushort[] structure = (ushort[])entry.getValue();
                            string resultValue = string.Empty;
                            // DRM-447
                            if ((CurrentVersion == SoftwareConfiguration.DS2020) ||
                                (CurrentVersion == SoftwareConfiguration.DR2020) ||
                                (CurrentVersion == SoftwareConfiguration.DI2020) ||
                                (CurrentVersion == SoftwareConfiguration.PUMP_DS) || 
                                (CurrentVersion == SoftwareConfiguration.DE2020)
                                
                                )
                            {
                                // For the listed configurations the structure is forced to 104
                                // words and only the first block's text is written; every other
                                // configuration always produces three blocks joined by ", ".
                                structure = CheckArrayItemsForDS2020(structure);
                                drvTrdcr101 = new Transducer(structure, 0);
                                resultValue = drvTrdcr101.generateFileValue(driveVer);
                            }
                            else
                            {
                                drvTrdcr101 = new Transducer(structure, 0);
                                drvTrdcr169 = new Transducer(structure, 1);
                                drvTrdcr237 = new Transducer(structure, 2);
                                resultValue = drvTrdcr101.generateFileValue(driveVer) +
                                    ", " + drvTrdcr169.generateFileValue(driveVer) +
                                    ", " + drvTrdcr237.generateFileValue(driveVer);
                            }
                            node.Attributes.GetNamedItem("value").Value = resultValue;
                        }
                    }
                }
            }
            //step 2: create drvtrdtyp elems for interfaces
            List<Transducer> transducers = new List<Transducer>();
            for (int i = 0; i < 3; i++)
            {
                transducers.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, i));
            }
            // Reset pairs are inserted only when a drvtrdstc Param exists.
            if (drvTrsdcrStr != null)
            {
                List<XmlElement> interfaceCfg = CreateTransducersSequence(doc, transducers);
                foreach (XmlElement node in interfaceCfg)
                {
                    drvTrsdcrStr.ParentNode.InsertBefore(node, drvTrsdcrStr);
                }
            }
            //step 3: create drvtrdstc elems for interfaces
            List<Transducer> drvTransducers = new List<Transducer>();
            // Only the second and third blocks can get select-and-set pairs here; the first
            // block's pair is never added in this method. The third block's pair ends up ahead of
            // the second's, right after drvtrdstc.
            if (drvTrdcr169.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr169.Type == TransucerTypeEnum.ENDAT22)
            {
                drvTransducers.Add(drvTrdcr169);
                List<XmlElement> drvTrsdcr = CreateTransducersSequence(doc, drvTransducers);
                if (drvTrsdcrStr != null)
                {
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
            }
            List<Transducer> drvTransducers2 = new List<Transducer>();
            if (drvTrdcr237.Type == TransucerTypeEnum.STEGMANN_ENCODER || drvTrdcr237.Type == TransucerTypeEnum.ENDAT22)
            {
                drvTransducers2.Add(drvTrdcr237);
                List<XmlElement> drvTrsdcr = CreateTransducersSequence(doc, drvTransducers2);
                if (drvTrsdcrStr != null)
                {
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[1], drvTrsdcrStr);
                    drvTrsdcrStr.ParentNode.InsertAfter(drvTrsdcr[0], drvTrsdcrStr);
                }
            }

            // Move drvTrdtyp to follow sensorSelectionCode
            XmlNode node2 = null;
            LinkedList<XmlNode> senCodeList = new LinkedList<XmlNode>();
            // The anchor test uses Equals("drvtrdstc") rather than Contains, so only the array
            // Param or a drvtrdtyp Param can serve as anchor; per-word Params cannot.
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.Equals("sensorSelectionCode"))
                        {
                            senCodeList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                            node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                        {
                            if (node != null)
                                node2 = node;

                        }
                    }
                }
            }
            foreach (XmlNode node in senCodeList)
            {
                if (node != null && node2 != null)
                {
                    node.ParentNode.RemoveChild(node);
                    node2.ParentNode.InsertAfter(node, node2);
                }
            }

            // Move AUX Inputs to follow drvTrdTyp
            node2 = null;
            LinkedList<XmlNode> auxList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select") ||
                            node.Attributes.GetNamedItem("ID").Value.Equals("aux2_in_select"))
                        {
                            if (node != null)
                                auxList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") ||
                            node.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc"))
                        {
                            if (node != null)
                                node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in auxList)
            {
                if (node2 != null)
                {
                    node.ParentNode.RemoveChild(node);
                    node2.ParentNode.InsertAfter(node, node2);
                }
            }

            // Move filterType parameters to follow pole 6
            node2 = null;
            LinkedList<XmlNode> filterList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.StartsWith("filterType"))
                        {
                            filterList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("poleDump[6]"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in filterList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }

            // Reorder locpdrmapnum and locpdtmapnum to be after loocpdtmap15
            node2 = null;
            // The same locpdrmapnum/locpdtmapnum move as in SaveConfiguration, with the same
            // order-keeping pairing.
            LinkedList<XmlNode> brivenorList = new LinkedList<XmlNode>();
            foreach (XmlNode node in doc.GetElementsByTagName("Param"))
            {
                if (node.Attributes != null)
                {
                    if (node.Attributes.Count != 0)
                    {
                        if (node.Attributes.GetNamedItem("ID").Value.StartsWith("locpdrmapnum") ||
                            node.Attributes.GetNamedItem("ID").Value.StartsWith("locpdtmapnum"))
                        {
                            brivenorList.AddFirst(node);
                        }
                        else if (node.Attributes.GetNamedItem("ID").Value.Equals("locpdtmap[15]"))
                        {
                            node2 = node;
                        }
                    }
                }
            }
            foreach (XmlNode node in brivenorList)
            {
                node.ParentNode.RemoveChild(node);
                node2.ParentNode.InsertAfter(node, node2);
            }
            return doc;

        }

        

        /// <summary>
        /// Returns a 104-word structure. An input of exactly 104 words is returned as the same
        /// array. Any other input must have at least 96 words: words 0–95 are copied and 96–103 set
        /// to 0. For example, a 312-word input keeps 0–95, zeroes 96–103 and drops 104–311.
        /// </summary>
        static ushort[] CheckArrayItemsForDS2020(ushort[] valueToCheck)
        {
            ushort[] returnArray = new ushort[104];
            if (valueToCheck.Length == 104)
            {
                returnArray = valueToCheck;
            }
            else
            {
                for (int i = 0; i < 104; i++)
                {
                    if (i <= 95)
                    {
                        returnArray[i] = valueToCheck[i];
                    }
                    else
                    {
                        returnArray[i] = 0;
                    }
                }
            }
            return returnArray;
        }

        /// <summary>
        /// CreateInterfaceSequenceEntries
        /// </summary>
        /// <param name="xmldoc"></param>
        /// <param name="config"></param>
        /// <returns>List of sequential params to create transducer configs</returns>
        static List<XmlElement> CreateTransducersSequence(XmlDocument xmldoc, List<Transducer> config)
        {
            // Builds two Params per transducer, in list order. The first is drvtrdnum (UINT08)
            // with value ItfNumber + 1 and note "Select Interface n". The second is drvtrdtyp
            // (INT08) with the type and note "Reset Interface n" or "Set Interface n". Callers
            // that pass a single transducer use elements [0] and [1] of the result.
            List<XmlElement> configList = new List<XmlElement>();
            foreach (Transducer t in config)
            {
                //drvtrdnum
                XmlElement drvTrdNum = xmldoc.CreateElement("Param");
                XmlAttribute drvTrdNumParam = xmldoc.CreateAttribute("ID");
                drvTrdNumParam.Value = "drvtrdnum";
                XmlAttribute descriptionAtt = xmldoc.CreateAttribute("type");
                descriptionAtt.Value = "UINT08";
                XmlAttribute drvTrdNumValueAtt = xmldoc.CreateAttribute("value");
                // Example: ItfNumber 2 gives the value "3", while the note still reads "Select
                // Interface 2".
                drvTrdNumValueAtt.Value = (t.ItfNumber + 1).ToString();
                XmlAttribute note1 = xmldoc.CreateAttribute("note");
                note1.Value = "Select Interface " + t.ItfNumber;

                drvTrdNum.Attributes.Append(drvTrdNumParam);
                drvTrdNum.Attributes.Append(descriptionAtt);
                drvTrdNum.Attributes.Append(drvTrdNumValueAtt);
                drvTrdNum.Attributes.Append(note1);
                configList.Add(drvTrdNum);

                //drvtrdtyp
                XmlElement drvTrdTypElem = xmldoc.CreateElement("Param");
                XmlAttribute drvTrdTypAtt = xmldoc.CreateAttribute("ID");
                drvTrdTypAtt.Value = "drvtrdtyp";
                XmlAttribute drvTrdTypTypeAtt = xmldoc.CreateAttribute("type");
                drvTrdTypTypeAtt.Value = "INT08";
                XmlAttribute drvTrdTypValueAtt = xmldoc.CreateAttribute("value");
                // The enum passes through ushort before ToString, so a negative type value would
                // appear as a large number; -1, for instance, becomes "65535".
                drvTrdTypValueAtt.Value = ((ushort)t.Type).ToString();
                XmlAttribute note2 = xmldoc.CreateAttribute("note");
                if (t.Type == TransucerTypeEnum.NO_TRANSDUCER)
                {
                    // The "Set Interface 1" and "Set Interface 2" notes from the else branch are
                    // the texts LoadParameters matches when offline.
                    note2.Value = "Reset Interface " + t.ItfNumber;
                }
                else
                {
                    note2.Value = "Set Interface " + t.ItfNumber;
                }

                drvTrdTypElem.Attributes.Append(drvTrdTypAtt);
                drvTrdTypElem.Attributes.Append(drvTrdTypTypeAtt);
                drvTrdTypElem.Attributes.Append(drvTrdTypValueAtt);
                drvTrdTypElem.Attributes.Append(note2);
                configList.Add(drvTrdTypElem);
            }
            return configList;
        }

        /// <summary>
        /// InitCmd counterpart of CreateTransducersSequence. For each transducer it builds a #x6201
        /// command whose Data is ItfNumber + 1 as one hex byte (Timeout 5000), then a #x6202
        /// command whose Data is the type as an sbyte (Timeout 1000). Example: ItfNumber 2 gives
        /// Data "03", and a type of -1 gives "FF".
        /// </summary>
        static List<XmlElement> CreateTransducersSequenceForEsiStyle(XmlDocument xmldoc, List<Transducer> config)
        {
            List<XmlElement> configList = new List<XmlElement>();
            foreach (Transducer t in config)
            {
                //drvtrdnum
                XmlElement drvTrdNumCmd = xmldoc.CreateElement("InitCmd");
                XmlElement drvTrdNumTransition = xmldoc.CreateElement("Transition");
                drvTrdNumTransition.InnerText = "IP";

                XmlElement drvTrdNumTimeout = xmldoc.CreateElement("Timeout");
                drvTrdNumTimeout.InnerText = "5000";

                XmlElement drvTrdNumCcs = xmldoc.CreateElement("Ccs");
                drvTrdNumCcs.InnerText = "1";


                XmlElement drvTrdNumIndex = xmldoc.CreateElement("Index");
                drvTrdNumIndex.InnerText = "#x6201";
                XmlElement drvTrdNumSubindex = xmldoc.CreateElement("SubIndex");
                drvTrdNumSubindex.InnerText = "#x0";

                XmlElement drvTrdNumData = xmldoc.CreateElement("Data");
                // In the default unchecked context the Byte cast keeps only the low 8 bits of
                // ItfNumber + 1.
                drvTrdNumData.InnerText = GetHexString((Byte)(t.ItfNumber + 1));

                XmlElement drvTrdNumComment = xmldoc.CreateElement("Comment");
                drvTrdNumComment.InnerText = "Set drvtrdnum";

                drvTrdNumCmd.AppendChild(drvTrdNumTransition);
                drvTrdNumCmd.AppendChild(drvTrdNumTimeout);
                drvTrdNumCmd.AppendChild(drvTrdNumCcs);
                drvTrdNumCmd.AppendChild(drvTrdNumIndex);
                drvTrdNumCmd.AppendChild(drvTrdNumSubindex);
                drvTrdNumCmd.AppendChild(drvTrdNumData);
                drvTrdNumCmd.AppendChild(drvTrdNumComment);

                configList.Add(drvTrdNumCmd);

                //drvtrdtyp
                XmlElement drvTrdTypCmd = xmldoc.CreateElement("InitCmd");
                XmlElement drvTrdTypTransition = xmldoc.CreateElement("Transition");
                drvTrdTypTransition.InnerText = "IP";
                XmlElement drvTrdTypTimeout = xmldoc.CreateElement("Timeout");
                drvTrdTypTimeout.InnerText = "1000";

                XmlElement drvTrdTypCcs = xmldoc.CreateElement("Ccs");
                drvTrdTypCcs.InnerText = "1";

                XmlElement drvTrdTypIndex = xmldoc.CreateElement("Index");
                drvTrdTypIndex.InnerText = "#x6202";
                XmlElement drvTrdTypSubindex = xmldoc.CreateElement("SubIndex");
                drvTrdTypSubindex.InnerText = "#x0";

                XmlElement drvTrdTypData = xmldoc.CreateElement("Data");
                drvTrdTypData.InnerText = GetHexString((SByte)t.Type);
                
                XmlElement drvTrdTypComment= xmldoc.CreateElement("Comment");
                drvTrdTypComment.InnerText = "Set drvtrdtyp";

                drvTrdTypCmd.AppendChild(drvTrdTypTransition);
                drvTrdTypCmd.AppendChild(drvTrdTypTimeout);
                drvTrdTypCmd.AppendChild(drvTrdTypCcs);
                drvTrdTypCmd.AppendChild(drvTrdTypIndex);
                drvTrdTypCmd.AppendChild(drvTrdTypSubindex);
                drvTrdTypCmd.AppendChild(drvTrdTypData);
                drvTrdTypCmd.AppendChild(drvTrdTypComment);
                
                configList.Add(drvTrdTypCmd);
            }
            return configList;
        }

        /// <summary>
        /// Create a parameter xml element for the user configuration from factory.
        /// </summary>
        /// <param name="axisDataService"></param>
        /// <param name="entry"></param>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        static XmlElement UpdateAndAppendFactoryEntry(
            IAxisDataService axisDataService,
            ODEntry entry, XmlDocument xmldoc)
        {
            // Accepts only STORED entries in logic block IP, other than interpSubmodeSelect[0] and
            // filterTypeNum, and rejects a null entry; the element carries ID, type, value and
            // note.
            if ((entry == null) ||
                (entry.StorageType != StorageType.STORED) ||
                (entry.LogicBlock != LogicBlock.IP) ||
                (entry.ID.Equals("interpSubmodeSelect[0]")) ||
                (entry.ID.Equals("filterTypeNum")))
            {
                return null;
            }

            // ReadUpdated is called before the SaveableParameter is built, so the element reflects
            // the entry as that call leaves it.
            axisDataService.ReadUpdated(entry.ID);
            SaveableParameter param = new SaveableParameter(entry);

            // generate xml element
            XmlElement forParam = xmldoc.CreateElement("Param");
            XmlAttribute ID = xmldoc.CreateAttribute("ID");
            ID.Value = param.Name;
            XmlAttribute type = xmldoc.CreateAttribute("type");
            type.Value = param.Type;
            XmlAttribute value = xmldoc.CreateAttribute("value");
            // An array value such as {1, 2, 3} becomes "1, 2, 3"; scalars use ToString, which for
            // floating-point values follows the current culture.
            if (param.Value is Array)
                value.Value = ConvertArray.ArrayToString(param.Value as Array, ", ");
            else
                value.Value = param.Value.ToString();
            XmlAttribute note = xmldoc.CreateAttribute("note");
            note.Value = param.Note;

            forParam.Attributes.Append(ID);
            forParam.Attributes.Append(type);
            forParam.Attributes.Append(value);
            forParam.Attributes.Append(note);
            return forParam;
        }

        /// <summary>
        /// Create a parameter xml element for the user configuration.
        /// </summary>
        /// <param name="axisDataService"></param>
        /// <param name="entry"></param>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        static XmlElement UpdateAndAppendEntry(
            IAxisDataService axisDataService,
            ODEntry entry, XmlDocument xmldoc)
        {
            // mansfwver is looked up again for every entry passed in; it decides the one exception
            // to the filter below.
            string mansfwver = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            if ((entry == null) ||
                (entry.StorageType != StorageType.SAVED) ||
                (entry.LogicBlock != LogicBlock.IP) ||
                (entry.ID.Equals("interpSubmodeSelect[0]")) ||
                (entry.ID.Equals("filterTypeNum")))
            {
                // The exception covers every reason for rejection: on dw2020 firmware,
                // rs422can_enable is written even when it is not SAVED or not in logic block IP.
                if (entry.ID.Equals("rs422can_enable") && mansfwver.Contains("dw2020"))
                {
                    //continue
                }
                else
                {
                    return null;
                }
            }

            axisDataService.ReadUpdated(entry.ID);
            SaveableParameter param = new SaveableParameter(entry);

            // generate xml element
            XmlElement forParam = xmldoc.CreateElement("Param");
            XmlAttribute ID = xmldoc.CreateAttribute("ID");
            ID.Value = param.Name;
            XmlAttribute index = xmldoc.CreateAttribute("index");
            index.Value = param.Index;
            XmlAttribute subindex = xmldoc.CreateAttribute("subindex");
            subindex.Value = param.Subindex;
            XmlAttribute size = xmldoc.CreateAttribute("size");
            size.Value = param.Size;
            XmlAttribute type = xmldoc.CreateAttribute("type");
            type.Value = param.Type;
            XmlAttribute value = xmldoc.CreateAttribute("value");
            if (param.Value is Array)
                value.Value = ConvertArray.ArrayToString(param.Value as Array, ", ");
            else
                value.Value = param.Value.ToString();
            XmlAttribute note = xmldoc.CreateAttribute("note");
            note.Value = param.Note;

            // Attributes appear in append order, ID, type, index, subindex, size, value, note,
            // regardless of the order in which they were created.
            forParam.Attributes.Append(ID);
            forParam.Attributes.Append(type);
            forParam.Attributes.Append(index);
            forParam.Attributes.Append(subindex);
            forParam.Attributes.Append(size);
            forParam.Attributes.Append(value);
            forParam.Attributes.Append(note);
            return forParam;
        }

        /// <summary>
        /// Create an init command xml element that writes the configuration mode.
        /// </summary>
        /// <param name="cnfModEntry"></param>
        /// <param name="value"></param>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        static XmlElement WriteCnfMod(
            ODEntry cnfModEntry,
            object value,
            XmlDocument xmldoc)
        {
            // The value is set on a clone and Data is encoded from that clone, so it carries the
            // requested mode (1 to enter, 0 to leave); Index and SubIndex come from the original
            // entry.
            ODEntry clone = (ODEntry)cnfModEntry.Clone();
            clone.setValue(value);
            SaveableParameter param = new SaveableParameter(cnfModEntry);
            // generate xml element
            XmlElement init = xmldoc.CreateElement("InitCmd");

            XmlElement transition= xmldoc.CreateElement("Transition");
            transition.InnerText = "IP";
            XmlElement timeOut= xmldoc.CreateElement("Timeout");
            timeOut.InnerText = "5000";
            XmlElement ccs = xmldoc.CreateElement("Ccs");
            ccs.InnerText = "1";

            XmlElement index = xmldoc.CreateElement("Index");
            // Drops the first two characters of the SaveableParameter index text and prefixes
            // "#x"; the later Index comparisons depend on the result.
            index.InnerText = "#x" + param.Index.Remove(0, 2);
            XmlElement subindex = xmldoc.CreateElement("SubIndex");
            subindex.InnerText = "#x" + param.Subindex.Remove(0, 2);

            XmlElement data = xmldoc.CreateElement("Data");

            // With a byte-typed cnfmod entry, the value (byte)1 is encoded as "01".
            data.InnerText = GetDataValue(clone);

            XmlElement comment= xmldoc.CreateElement("Comment");
            comment.InnerText = "Set " + clone.GetDescription();

            init.AppendChild(transition);
            init.AppendChild(timeOut);
            init.AppendChild(ccs);
            init.AppendChild(index);
            init.AppendChild(subindex);
            init.AppendChild(data);
            init.AppendChild(comment);
            return init;
        }

        /// <summary>
        /// Create a parameter xml element for the user configuration.
        /// </summary>
        /// <param name="axisDataService"></param>
        /// <param name="entry"></param>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        static XmlElement UpdateAndAppendEntryEsiStyle(
            IAxisDataService axisDataService,
            ODEntry entry, XmlDocument xmldoc)
        {
            // Mailbox counterpart of UpdateAndAppendEntry, with the same filter and dw2020
            // exception. Each accepted entry becomes an InitCmd with Transition IP, Timeout 5000,
            // Ccs 1, Index, SubIndex, hex Data and a "Set ..." comment.
            string mansfwver = (string)axisDataService.Axis.OD.findObject("mansfwver").getValue();
            if ((entry == null) ||
                (entry.StorageType != StorageType.SAVED) ||
                (entry.LogicBlock != LogicBlock.IP) ||
                (entry.ID.Equals("interpSubmodeSelect[0]")) ||
                (entry.ID.Equals("filterTypeNum")))
            {
                if (entry.ID.Equals("rs422can_enable") && mansfwver.Contains("dw2020"))
                {
                    //continue
                }
                else
                {
                    return null;
                }
            }

            axisDataService.ReadUpdated(entry.ID);
            // The clone is taken after ReadUpdated, and it is the clone that GetDataValue encodes.
            ODEntry clone = (ODEntry)entry.Clone();
            SaveableParameter param = new SaveableParameter(entry);

            XmlElement init = xmldoc.CreateElement("InitCmd");

            XmlElement transition= xmldoc.CreateElement("Transition");
            transition.InnerText = "IP";
            XmlElement timeOut= xmldoc.CreateElement("Timeout");
            timeOut.InnerText = "5000";
            XmlElement ccs = xmldoc.CreateElement("Ccs");
            ccs.InnerText = "1";


            XmlElement index = xmldoc.CreateElement("Index");
            index.InnerText = "#x" + param.Index.Remove(0,2);
            XmlElement subindex = xmldoc.CreateElement("SubIndex");
            subindex.InnerText = "#x" + param.Subindex.Remove(0,2);


            XmlElement data = xmldoc.CreateElement("Data");
            data.InnerText = GetDataValue(clone);

            XmlElement comment= xmldoc.CreateElement("Comment");
            comment.InnerText = "Set " + clone.GetDescription();

            init.AppendChild(transition);
            init.AppendChild(timeOut);
            init.AppendChild(ccs);
            init.AppendChild(index);
            init.AppendChild(subindex);
            init.AppendChild(data);
            init.AppendChild(comment);
            return init;

        }
        /// <summary>
        /// Each character becomes its UTF-16 code in upper-case hex with at least two digits: "AB"
        /// gives "4142", while a character above 0xFF, such as U+0100, gives three digits, "100".
        /// </summary>
        static string GetHexString(string str)
        {
            string retVal = string.Empty;
            foreach (char ch in str.ToCharArray())
            {
                retVal += ((ushort)ch).ToString("X2");
            }
            return retVal;
        }

        /// <summary>
        /// Get Hex String
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static string GetHexString(SByte obj)
        {
            // Two's-complement digits: -1 gives "FF" and 5 gives "05".
            return obj.ToString("X2");
        }

         /// <summary>
        /// Get Hex String
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        static string GetHexString(Byte obj)
        {
            // Always exactly two digits; 10 gives "0A".
            return obj.ToString("X2");
        }
        /// <summary>
        /// Get Hex Sirng
        /// </summary>
        /// <param name="obj"></param>
        static string GetHexString(UInt32 obj)
        {
            // BitConverter follows the machine's byte order; on a little-endian machine 0x12345678
            // gives "78563412", least significant byte first.
            string retVal = string.Empty;
            // split there value in an array of bytes
            // display the bytes
            foreach (Byte b in BitConverter.GetBytes(obj))
            {
                retVal += b.ToString("X2");
            }
            return retVal;

        }
        /// <summary>
        /// Get Hex Sirng
        /// </summary>
        /// <param name="obj"></param>
        static string GetHexString(Int32 obj)
        {
            // A signed value's bytes in machine order; on a little-endian machine -2 gives
            // "FEFFFFFF".
            string retVal = string.Empty;
            // split there value in an array of bytes
            // display the bytes
            foreach (Byte b in BitConverter.GetBytes(obj))
            {
                retVal += b.ToString("X2");
            }
            return retVal;
        }
        /// <summary>
        /// Get Hex string
        /// </summary>
        /// <param name="obj"></param>
        static string GetHexString(UInt16 obj)
        {
            // Four digits, low byte first on a little-endian machine: 0x1234 gives "3412".
            string retVal = string.Empty;
            // split there value in an array of bytes
            // display the bytes
            foreach (Byte b in BitConverter.GetBytes(obj))
            {
                retVal += b.ToString("X2");
            }
            return retVal;
        }
        /// <summary>
        /// Get Hex String
        /// </summary>
        /// <param name="obj"></param>
        static string GetHexString(Byte[] obj)
        {
            // Bytes in array order with no separator; an empty array gives "".
            string retVal = string.Empty;
            for (int i = 0; i < obj.Count(); i++)
            {
                retVal += obj[i].ToString("X2");
            }
            return retVal;
        }

        /// <summary>
        /// Words in array order, each low byte first on a little-endian machine: {0x0102, 0x0304}
        /// gives "02010403".
        /// </summary>
        static string GetHexString(UInt16[] obj)
        {
            string retVal = string.Empty;
            for (int i = 0; i < obj.Count(); i++)
            {
                foreach (Byte b in BitConverter.GetBytes(obj[i]))
                {
                    retVal += b.ToString("X2");
                }
            }
            return retVal;
        }
        /// <summary>
        /// Get Hex string
        /// </summary>
        /// <param name="obj"></param>
        static string GetHexString(Int16 obj)
        {
            // The same pattern for 16-bit signed values; -1 gives "FFFF".
            string retVal = string.Empty;
            // split there value in an array of bytes
            // display the bytes
            foreach (Byte b in BitConverter.GetBytes(obj))
            {
                retVal += b.ToString("X2");
            }
            return retVal;
        }

        /// <summary>
        /// Encodes the IEEE 754 single-precision bytes; on a little-endian machine 1.0f
        /// (0x3F800000) gives "0000803F".
        /// </summary>
        static string GetHexString(Single obj)
        {
            string retVal = string.Empty;
            // split there value in an array of bytes
            // display the bytes
            foreach (Byte b in BitConverter.GetBytes(obj))
            {
                retVal += b.ToString("X2");
            }
            return retVal;
        }

        /// <summary>
        /// Chooses the encoding from the entry's data type: a top-level, multi-element, non-string
        /// entry is an array encoded as words or bytes; anything else is a scalar matched by the
        /// switch.
        /// </summary>
        static string GetDataValue(ODEntry clone)
        {
            string retVal = string.Empty;
            int dataType = clone.getDataType();
            // Sub-entries always take the scalar path, so a per-word drvtrdstc value is encoded
            // through the DO_WORD case.
            if ((clone is ODSubEntry) == false && clone.getElementNumber() > 1 && dataType != (int)DataType.DO_STRING)
            {
                if (dataType == (int)DataType.DO_WORD)
                {
                    retVal = GetHexString((UInt16[])clone.getValue());
                }
                else if (dataType == (int)DataType.DO_BYTE)
                {
                    Byte[] bytes = (Byte[])clone.getValue();
                    // Byte arrays are encoded from clone.getBytes(), not from the unboxed array.
                    retVal = GetHexString(clone.getBytes());
                    string check = GetHexString(bytes);
                }
                else
                {
                    // Array entries of any other type throw, and the exception ends
                    // SaveConfigurationEsiStyle.
                    throw new Exception("Unsupported array");
                }
            }
            else
            {
                // A data type with no case leaves the empty string as Data. Each cast unboxes, so
                // getValue must return exactly the matching type.
                switch (dataType)
                {
                    case (int)DataType.DO_INT_08:
                        retVal = GetHexString((SByte)clone.getValue());
                        break;
                    case (int)DataType.DO_BYTE:
                        retVal = GetHexString((Byte)clone.getValue());
                        break;
                    case (int)DataType.DO_INT_16:
                        retVal = GetHexString((Int16)clone.getValue());
                        break;
                    case (int)DataType.DO_WORD:
                        retVal = GetHexString((UInt16)clone.getValue());
                        break;
                    case (int)DataType.DO_INT_32:
                        retVal = GetHexString((Int32)clone.getValue());
                        break;
                    case (int)DataType.DO_DWORD:
                        retVal = GetHexString((UInt32)clone.getValue());
                        break;
                    case (int)DataType.DO_SINGLE:
                        retVal = GetHexString((Single)clone.getValue());
                        break;
                    case (int)DataType.DO_STRING:
                        retVal = GetHexString((String)clone.getValue());
                        break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Create a parameter xml element for the user configuration.
        /// </summary>
        /// <param name="axisDataService"></param>
        /// <param name="entry"></param>
        /// <param name="xmldoc"></param>
        /// <returns></returns>
        static XmlElement AppendEntry(
            IAxisDataService axisDataService,
            ODEntry entry, XmlDocument xmldoc)
        {
            // Same filter and attributes as UpdateAndAppendEntry but without the dw2020 exception;
            // it calls Read rather than ReadUpdated before building the SaveableParameter.
            if ((entry == null) ||
                (entry.StorageType != StorageType.SAVED) ||
                (entry.LogicBlock != LogicBlock.IP) ||
                (entry.ID.Equals("interpSubmodeSelect[0]")) ||
                (entry.ID.Equals("filterTypeNum")))
            {
                return null;
            }

            axisDataService.Read(entry.ID);
            SaveableParameter param = new SaveableParameter(entry);

            // generate xml element
            XmlElement forParam = xmldoc.CreateElement("Param");
            XmlAttribute ID = xmldoc.CreateAttribute("ID");
            ID.Value = param.Name;
            XmlAttribute index = xmldoc.CreateAttribute("index");
            index.Value = param.Index;
            XmlAttribute subindex = xmldoc.CreateAttribute("subindex");
            subindex.Value = param.Subindex;
            XmlAttribute size = xmldoc.CreateAttribute("size");
            size.Value = param.Size;
            XmlAttribute type = xmldoc.CreateAttribute("type");
            type.Value = param.Type;
            XmlAttribute value = xmldoc.CreateAttribute("value");
            if (param.Value is Array)
                value.Value = ConvertArray.ArrayToString(param.Value as Array, ", ");
            else
                value.Value = param.Value.ToString();
            XmlAttribute note = xmldoc.CreateAttribute("note");
            note.Value = param.Note;

            forParam.Attributes.Append(ID);
            forParam.Attributes.Append(type);
            forParam.Attributes.Append(index);
            forParam.Attributes.Append(subindex);
            forParam.Attributes.Append(size);
            forParam.Attributes.Append(value);
            forParam.Attributes.Append(note);
            return forParam;
        }

        /// <summary>
        /// Computes drvtrdstc automatic value.
        /// </summary>
        /// <param name="drvtrdstc"></param>
        /// <returns></returns>
        public static ushort[] generateFileValue(ushort[] drvtrdstc)
        {
            // Produces the file form of one 104-word block: word 0 selects the type, which decides
            // which words are kept, and the rest become 0. The input is copied into a fresh array,
            // so it is never altered. An input longer than 104 words makes CopyTo throw, and a
            // shorter one leaves the tail at 0.
            ushort[] backup = new ushort[104];
            drvtrdstc.CopyTo(backup, 0);

            // The cast accepts any word value; a type not listed in either switch, named or not,
            // falls through both and the copy is returned unchanged.
            TransucerTypeEnum drvtrdtyp = (TransucerTypeEnum)drvtrdstc[0];
            switch (drvtrdtyp)
            {
                // heidenhain stegmann and endat22
                case TransucerTypeEnum.STEGMANN_ENCODER:
                // For these four types only word 0, the type itself, is kept: {t, 5, 6, ...}
                // becomes {t, 0, 0, ...}.
                case TransucerTypeEnum.ENDAT22:
                case TransucerTypeEnum.NO_TRANSDUCER:
                case TransucerTypeEnum.SENSOR_DISABLED:
                    for (int i = 1; i < 104; i++)
                    {
                        backup[i] = 0;
                    }
                    break;
                // For these two types words 0–3 and 76–77 are kept and every other word is zeroed.
                case TransucerTypeEnum.SINCODER_5Vcc:
                case TransucerTypeEnum.SINCODER_8Vcc:
                    //auto 
                    for (int i = 0; i < 104; i++)
                    {
                        if (i < 4)
                        {
                            // The self-assignment leaves the word as it was; only the final else
                            // changes anything.
                            backup[i] = backup[i];
                        }
                        else if (i == 76 || i == 77)
                        {
                            backup[i] = backup[i];
                        }
                        else
                        {
                            backup[i] = 0;
                        }
                    }
                    break;
                default:
                    break;
            }
            // Runs after the first switch, which leaves resolver blocks untouched, so only this
            // switch applies to them.
            switch (drvtrdtyp)
            {
                // A resolver block keeps words 0–3, 36, 37 and 40–43, keeps only the bits of word
                // 38 that are also set in resMask, and zeroes every other word.
                case TransucerTypeEnum.RESOLVER:
                    //auto
                    ushort resMask = (0x20C1);
                    for (int i = 0; i < 104; i++)
                    {
                        if (i < 4)
                        {
                            backup[i] = backup[i];
                        }
                        else if (i == 36 || i == 37)
                        {
                            backup[i] = backup[i];
                        }
                        else if (i == 38)
                        {
                            // A bitwise AND with the mask; for example, 0x0003 & 0x20C1 gives
                            // 0x0001.
                            backup[i] = (ushort)((backup[i] & resMask));
                        }
                        else if (i == 40)
                        {
                            backup[i] = backup[i];
                        }
                        else if (i == 41)
                        {
                            backup[i] = backup[i];
                        }
                        else if (i == 42 || i == 43)
                        {
                            backup[i] = backup[i];
                        }
                        else
                        {
                            backup[i] = 0;
                        }
                    }
                    break;
                default:
                    break;
            }
            return backup;
        }
    }
}
