/*
 * Moves drive parameters between an axis's object dictionary and an XML configuration document
 * over SDO. LoadParameters reads Param elements from the file at FilePath and downloads each
 * matching entry through Write, with special handling for motor sensor and transducer entries, and
 * StoreParams asks the drive to commit the result to flash. SaveConfiguration uploads every
 * application RAM entry through ReadUpdated and builds a document, while
 * CreateConfigurationScheleton builds the same shape from locally held values. Both builders then
 * rewrite the transducer structure value and insert and reorder Param elements around the
 * transducer entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Valrolor.IO.CANopen;
using Valrolor.IO;
using Valrolor.Parser;

namespace BootLoaderEtherCAT.Model {
    /// <summary>
    /// All methods work through the Axis passed in: its ODAxis supplies entries by ID and its
    /// SdoHandler carries every upload and download, so Axis must be non-null before any method
    /// runs.
    /// </summary>
    public class ConfigurationHandler {
        private AxisNode axis;
        public ConfigurationHandler(AxisNode axis) {
            this.Axis = axis;
        }
        /// <summary>
        /// FilePath is read only by LoadParameters; with the one-argument constructor it stays null
        /// until assigned.
        /// </summary>
        public ConfigurationHandler(AxisNode axis, string FilePath) {
            this.Axis = axis;
            this.FilePath = FilePath;
        }
        public AxisNode Axis {
            get {
                return axis;
            }
            set {
                axis = value;
            }
        }
        public string FilePath { set; get; }
        /*
         * Send command to drive to update the current parameter 
         * structure to flash with a new CRC code.
         */
        public bool StoreParams() {
            // A missing stopar[0] entry returns false before any SDO traffic; the downloaded value
            // is a fixed constant, not taken from the dictionary.
            ODEntry entry = axis.ODAxis.findObject("stopar[0]");
            if (entry == null) {
                return false; }
            // The timeout is raised to 11000 only around this download and is then set to 1500,
            // not back to whatever it was before, so any Timeout a caller had set is replaced.
            axis.SdoHandler.Timeout = 11000;
            int responseCode = axis.SdoHandler.SDODownload(entry, (UInt32)0x65766173);
            axis.SdoHandler.Timeout = 1500;
            // Only SDO_CONFIRMED and SDO_OFFLINE map to true, so with the drive offline the store
            // reports success; every other code, including unknown ones, gives false. Write uses
            // the same mapping.
            switch (responseCode) {
                case SDOhandler.SDO_CONFIRMED: { return true; }
                case SDOhandler.SDO_ABORTED: { return false; }
                case SDOhandler.SDO_TIMEOUT: { return false; }
                case SDOhandler.SDO_GENERAL_ERROR: { return false; }
                case SDOhandler.SDO_OFFLINE: { return true; }
                case SDOhandler.SDO_TRANSMIT_ERROR: { return false; }
                default: { return false; }
            }
        }
        /*
         * Load the parameters from the config file; false if the drive did not take one of them
         */
        public bool LoadParameters() {
            // The file is loaded before any drive write, so a missing or malformed file throws
            // from xDoc.Load and the drive is left untouched.
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(this.FilePath);
            ushort motorSensorType = 0;
            // The firmware string is the locally held mansfwver value and is not uploaded here;
            // its substrings ds2020, dr2020 and di2020 select the per-firmware branches below.
            string firmware = (string)axis.ODAxis.findObject("mansfwver").getValue();

            // Collects the IDs for which both write attempts failed; the method returns true only
            // when this list stays empty.
            List<string> errorItems = new List<string>();

            // When the dictionary has cnfmod, it is set to 1 before the parameter writes and back
            // to 0 after them; the results of these two writes are not checked.
            ODEntry cnfModEntry = axis.ODAxis.findObject("cnfmod");
            if (cnfModEntry != null) {
                Write("cnfmod", (byte)0x01);
            }

            // Param elements are taken at any depth in document order. GetAttribute gives an empty
            // string for a missing ID or value, and IDs the dictionary does not know are skipped
            // without counting as errors.
            foreach (XmlElement file in xDoc.GetElementsByTagName("Param")) {
                string id = file.GetAttribute("ID");
                string value = file.GetAttribute("value");
                ODEntry entry = axis.ODAxis.findObject(id);
                if (entry != null) {
                    // The file value is applied to aux, a clone, and it is aux's value that Write
                    // downloads.
                    ODEntry aux = (ODEntry)entry.Clone();
                    // The two analog_out3 entries are never written from the file.
                    if (!aux.ID.Equals("analog_out3_offset") && !aux.ID.Equals("analog_out3_gain")) {
                        // For maxCurrent the file value is replaced by 1000 before the generic
                        // setStringValue below, so the drive receives 1000 whatever the file says.
                        if (aux.ID.Equals("maxCurrent")) {
                            ((ODEntry)entry.Clone()).setStringValue(value);
                            value = "1000";}

                        // Res_th[0] sets the motorSensorType entry to 0 before its own value is
                        // applied; Cap_th[1] (ds2020 firmware only) and sensorTemperatureFault
                        // later set that entry back to the value remembered from the file.
                        if (aux.ID.Equals("Res_th[0]")) {
                            axis.ODAxis.findObject("motorSensorType").setValue(0);
                            aux.setStringValue(value);}

                        // The remembered value depends on file order: if motorSensorType comes
                        // after Cap_th[1] or sensorTemperatureFault, those set it to 0, the
                        // initial value. Convert.ToUInt16 throws on an empty or non-numeric value.
                        if (aux.ID.Equals("motorSensorType")) {
                            motorSensorType = Convert.ToUInt16(value);}

                        if (aux.ID.Equals("Cap_th[1]") && firmware.Contains("ds2020")) {
                            aux.setStringValue(value);
                            axis.ODAxis.findObject("motorSensorType").setValue(motorSensorType);}

                        if (aux.ID.Equals("sensorTemperatureFault")) {
                            aux.setStringValue(value);
                            axis.ODAxis.findObject("motorSensorType").setValue(motorSensorType);}

                        // The transducer structure is first uploaded from the drive so that
                        // selected words can be carried over from the drive's array into the
                        // file's array instead of being taken from the file.
                        if (aux.ID.Equals("drvtrdstc")) {
                            this.ReadUpdated(id);
                            aux.setStringValue(value);
                            ushort[] original_entry = (ushort[])entry.getValue();
                            ushort[] aux_entry = (ushort[])aux.getValue();                            
                            // Each interface occupies a 104-word block (see Transducer), so words
                            // 100-103 are the last four of block 0; the matching words of block 1
                            // are 104 higher (204-207) and those of block 2 are 208 higher
                            // (308-311).
                            aux_entry[100] = original_entry[100];
                            aux_entry[101] = original_entry[101];
                            aux_entry[102] = original_entry[102];
                            aux_entry[103] = original_entry[103];
                            // Blocks 1 and 2 are carried over only when the array is longer than
                            // one block and the firmware is none of ds2020, dr2020 or di2020.
                            if (aux_entry.Length > 104 && !firmware.Contains("ds2020") && !firmware.Contains("dr2020") && !firmware.Contains("di2020")) {
                                aux_entry[204] = original_entry[204];
                                aux_entry[205] = original_entry[205];
                                aux_entry[206] = original_entry[206];
                                aux_entry[207] = original_entry[207];
                                aux_entry[308] = original_entry[308];
                                aux_entry[309] = original_entry[309];
                                aux_entry[310] = original_entry[310];
                                aux_entry[311] = original_entry[311]; }
                        } else {
                            // Every other entry takes the file value as text, parsed onto aux by
                            // setStringValue.
                            aux.setStringValue(value);
                        }

                        // Transducer structure and type downloads get a 5000 timeout, which is set
                        // back to 1500 right after their writes.
                        if (aux.ID.Equals("drvtrdstc") || aux.ID.Equals("drvtrdtyp")) {
                            axis.SdoHandler.Timeout = 5000;
                        }

                        // drvtrdnum is not written for ds2020, dr2020 or di2020 firmware; every
                        // other entry is written whatever the firmware.
                        if (!aux.ID.Equals("drvtrdnum") || (!firmware.Contains("ds2020") && !firmware.Contains("dr2020") && !firmware.Contains("di2020"))) {
                            // Try twice
                            bool written = Write(id, aux.getValue());

                            // Both downloads always run, because the second is evaluated before
                            // the first result is tested; the ID is recorded as failed only when
                            // both return false.
                            if (!Write(id, aux.getValue()) && !written) {
                                errorItems.Add(aux.ID);}


                            if (aux.ID.Equals("drvtrdstc") || aux.ID.Equals("drvtrdtyp")) {
                                axis.SdoHandler.Timeout = 1500;}
                        }
                    }                    
                }
            }
            // cnfmod is reset after the loop even when some items failed.
            if (cnfModEntry != null) {
                Write("cnfmod", (byte)0x00);
            }
            return errorItems.Count == 0;
        }
        /*
         * Creates the configuration XML file
         */
        public XmlDocument SaveConfiguration() {
            // Only dw2020 firmware changes the version: gen gives WIND_GEN, grid gives WIND_GRID
            // (gen wins if both appear), and everything else stays STD. The version only affects
            // how resolver blocks are masked in Transducer.generateFileValue.
            DriveVersionEnum version = DriveVersionEnum.STD;
            string firmware = axis.Node.Fw;
            if (firmware.Contains("dw2020")) {
                if (firmware.Contains("gen")) {
                    version = DriveVersionEnum.WIND_GEN;
                }
                else if (firmware.Contains("grid")) {
                    version = DriveVersionEnum.WIND_GRID;
                }
            }

            // The document holds an XML declaration, then a Configuration root with
            // FirmwareVersion, DriveSize and Parameters children; the first two carry their text
            // in an ID attribute that is uploaded fresh from the drive.
            XmlDocument xmldoc = new XmlDocument();
            XmlNode docNode = xmldoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmldoc.AppendChild(docNode);
            XmlElement rootNode = xmldoc.CreateElement("Configuration");
            xmldoc.AppendChild(rootNode);
            XmlElement firmwareElement = xmldoc.CreateElement("FirmwareVersion");
            XmlAttribute firmwareAttribute = xmldoc.CreateAttribute("ID");
            firmwareAttribute.Value = (string)this.ReadUpdated("mansfwver");
            firmwareElement.Attributes.Append(firmwareAttribute);
            rootNode.AppendChild(firmwareElement);
            XmlElement driveSizeElement = xmldoc.CreateElement("DriveSize");
            XmlAttribute sizeAttribute = xmldoc.CreateAttribute("ID");
			sizeAttribute.Value = (string)this.ReadUpdated("drvsizdsc");
            driveSizeElement.Attributes.Append(sizeAttribute);
            rootNode.AppendChild(driveSizeElement);
            XmlElement paramsNode = xmldoc.CreateElement("Parameters");
            rootNode.AppendChild(paramsNode);

            // For entries with sub-entries only the sub-entries are emitted, never the parent;
            // UpdateAndAppendEntry uploads each one and returns null for those it filters out.
            foreach (ODEntry entry in axis.ODAxis.GetObjectList()) {
                if (entry.hasSubEntries()) {
                    foreach (ODSubEntry subEntry in entry.subNodes) {
                        XmlElement param_entry = UpdateAndAppendEntry(subEntry, xmldoc);
                        if (param_entry != null) {
                            paramsNode.AppendChild(param_entry);}
                    }
                    continue;
                }
                XmlElement param = UpdateAndAppendEntry(entry, xmldoc);
                if (param != null) {
                    paramsNode.AppendChild(param);
                }
            }
            XmlNode prevElement = null;
            // These defaults mean interfaces 1 and 2 count as having no transducer when drvtrdstc
            // is absent or holds only one block.
            Transducer transducerConf_1 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            Transducer transducerConf_2 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            Transducer transducerConf_3 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            // Finds the drvtrdstc Param and replaces its raw array with the text from
            // Transducer.generateFileValue; prevElement keeps the last such element as the anchor
            // for the insertions below.
            foreach (XmlNode file_tranducer in (xmldoc.GetElementsByTagName("Param"))) {
                if (file_tranducer.Attributes != null && file_tranducer.Attributes.Count != 0) {
                    if (file_tranducer.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc")) {
                        prevElement = file_tranducer;
                        string id_t = file_tranducer.Attributes.GetNamedItem("ID").Value;
                        string value_t = file_tranducer.Attributes.GetNamedItem("value").Value;
                        ODEntry entryChange = axis.ODAxis.findObject(id_t);
                        ODEntry auxChange = (ODEntry)entryChange.Clone();
                        auxChange.setStringValue(value_t);

                        // The array is the dictionary value just uploaded by UpdateAndAppendEntry.
                        // Block 0 is always parsed, blocks 1 and 2 only when the array is longer
                        // than 104 words, and the texts are joined with ", " in interface order 0,
                        // 1, 2.
                        ushort[] temporal = (ushort[])entryChange.getValue();
                        transducerConf_3 = new Transducer(temporal, 0);
                        string intfVal_t;
                        if (temporal.Length > 104) {
                            transducerConf_2 = new Transducer(temporal, 1);
                            transducerConf_1 = new Transducer(temporal, 2);
                            intfVal_t = transducerConf_3.generateFileValue(version) + ", " + transducerConf_2.generateFileValue(version) + ", " + transducerConf_1.generateFileValue(version);
                        } else {
                            intfVal_t = transducerConf_3.generateFileValue(version);
                        }
                        
                        file_tranducer.Attributes.GetNamedItem("value").Value = intfVal_t;
                    }
                }
            }

            // Three reset pairs, one for each interface 0-2, are inserted before drvtrdstc in list
            // order, giving drvtrdnum=1, drvtrdtyp=NO_TRANSDUCER, drvtrdnum=2, and so on ahead of
            // the structure.
            List<Transducer> notTransducerList = new List<Transducer>();
             for (int j = 0; j < 3; j++) {
                notTransducerList.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
            }

            List<XmlElement> notTransduce = CreateTransducersSequence(xmldoc, notTransducerList);
            foreach (XmlElement notTransducer in notTransduce) {
                if (prevElement != null) {
                    prevElement.ParentNode.InsertBefore(notTransducer, prevElement);
                }

            }

            List<Transducer> notTransducerList_1 = new List<Transducer>();
            // For STEGMANN_ENCODER or ENDAT22, generateFileValue zeroes the block, so the type is
            // given instead by a drvtrdnum/drvtrdtyp pair placed right after drvtrdstc. Inserting
            // item 1 and then item 0 after the same node leaves them in the order drvtrdnum,
            // drvtrdtyp.
            if (transducerConf_2.Type == TransucerTypeEnum.STEGMANN_ENCODER || transducerConf_2.Type == TransucerTypeEnum.ENDAT22) {
                notTransducerList_1.Add(transducerConf_2);
                List<XmlElement> notTransduce_1 = CreateTransducersSequence(xmldoc, notTransducerList_1);                            
                prevElement.ParentNode.InsertAfter(notTransduce_1[1], prevElement);
                prevElement.ParentNode.InsertAfter(notTransduce_1[0], prevElement);
            }
            
            List<Transducer> notTransducerList_2 = new List<Transducer>();
            // Interface 2's pair is also inserted directly after drvtrdstc, so it lands ahead of
            // interface 1's: drvtrdstc, num=3, typ, num=2, typ.
            if (transducerConf_1.Type == TransucerTypeEnum.STEGMANN_ENCODER || transducerConf_1.Type == TransucerTypeEnum.ENDAT22) {
                notTransducerList_2.Add(transducerConf_1);
                List<XmlElement> notTransduce_2 = CreateTransducersSequence(xmldoc, notTransducerList_2);
                prevElement.ParentNode.InsertAfter(notTransduce_2[1], prevElement);
                prevElement.ParentNode.InsertAfter(notTransduce_2[0], prevElement);
            }
            
            XmlNode prevElement_2 = null;
            // Matches are collected first and moved afterwards because the list from
            // GetElementsByTagName is live and would shift if nodes moved during the loop.
            // AddFirst reverses document order, and repeated InsertAfter on one anchor reverses it
            // again, so the sensorSelectionCode elements keep their order: A, B becomes anchor, A,
            // B.
            LinkedList<XmlNode> buffer_2 = new LinkedList<XmlNode>();
            foreach (XmlNode sensorSelectionCode in (xmldoc.GetElementsByTagName("Param"))) {
                if (sensorSelectionCode.Attributes != null && sensorSelectionCode.Attributes.Count != 0) {
                    if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("sensorSelectionCode")) {
                        buffer_2.AddFirst(sensorSelectionCode);
                    }
                    else if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") || sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc")) {
                        // The anchor is the last drvtrdtyp or drvtrdstc in document order, which
                        // after the insertions above is the last encoder pair's drvtrdtyp, or
                        // drvtrdstc itself when no pair was added.
                        prevElement_2 = sensorSelectionCode;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_2) {
                if (prevElement_2 != null) {
                    bufferNode.ParentNode.RemoveChild(bufferNode);
                    prevElement_2.ParentNode.InsertAfter(bufferNode, prevElement_2);
                }
            }
            XmlNode prevElement_3 = null;
            // aux1_in_select is moved after the same anchor once the sensorSelectionCode elements
            // are already there, so it ends up directly after the anchor and before them.
            LinkedList<XmlNode> buffer_3 = new LinkedList<XmlNode>();
            foreach (XmlNode sensorSelectionCode in (xmldoc.GetElementsByTagName("Param"))) {
                if (sensorSelectionCode.Attributes != null && sensorSelectionCode.Attributes.Count != 0) {
                    if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select") || sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select")) {
                        buffer_3.AddFirst(sensorSelectionCode);
                    }
                    else if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") || sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc")) {
                        prevElement_3 = sensorSelectionCode;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_3) {
                if (prevElement_3 != null) {
                    bufferNode.ParentNode.RemoveChild(bufferNode);
                    prevElement_3.ParentNode.InsertAfter(bufferNode, prevElement_3);
                }
            }
            XmlNode prevElement_4 = null;
            // filterType parameters are moved, in document order, to follow poleDump[6]; nothing
            // moves if poleDump[6] was not emitted.
            LinkedList<XmlNode> buffer_4 = new LinkedList<XmlNode>();
            foreach (XmlNode filterType in (xmldoc.GetElementsByTagName("Param"))) {
                if (filterType.Attributes != null && filterType.Attributes.Count != 0) {
                    if (filterType.Attributes.GetNamedItem("ID").Value.StartsWith("filterType")) {
                        buffer_4.AddFirst(filterType);
                    }
                    else if (filterType.Attributes.GetNamedItem("ID").Value.Equals("poleDump[6]")) {
                        prevElement_4 = filterType;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_4) {
                if (prevElement_4 != null) {
                    bufferNode.ParentNode.RemoveChild(bufferNode);
                    prevElement_4.ParentNode.InsertAfter(bufferNode, prevElement_4);
                }
            }
            XmlNode prevElement_5 = null;
            // feed parameters go before followingErrorWindow. With InsertBefore the reversed
            // buffer is not reversed back, so they end up in reverse document order: feedA, feedB
            // becomes feedB, feedA, followingErrorWindow.
            LinkedList<XmlNode> buffer_5 = new LinkedList<XmlNode>();
            foreach (XmlNode feed in (xmldoc.GetElementsByTagName("Param"))) {
                if (feed.Attributes != null && feed.Attributes.Count != 0) {
                    if (feed.Attributes.GetNamedItem("ID").Value.StartsWith("feed")) {
                        buffer_5.AddFirst(feed);
                    }
                    else if (feed.Attributes.GetNamedItem("ID").Value.Equals("followingErrorWindow")) {
                        prevElement_5 = feed;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_5) {
                if (prevElement_5 != null) {
                    bufferNode.ParentNode.RemoveChild(bufferNode);
                    prevElement_5.ParentNode.InsertBefore(bufferNode, prevElement_5);
                }
            }

            return xmldoc;
        }
        /*
         * Creates the configuration XML file scheleton
         */
        public XmlDocument CreateConfigurationScheleton() {
            // Builds the same document shape as SaveConfiguration from the dictionary's current
            // values without uploading anything, and without a DriveSize element or the feed
            // reordering. ds2020, dr2020 and di2020 are only recognised when the firmware does not
            // contain dw2020.
            DriveVersionEnum version = DriveVersionEnum.STD;
            SoftwareConfiguration swConfig = SoftwareConfiguration.ECAT_SINGLE_AXIS;
            string firmware = axis.Node.Fw;
            if (firmware.Contains("dw2020")) {
                if (firmware.Contains("gen")) {
                    version = DriveVersionEnum.WIND_GEN;
                }
                else if (firmware.Contains("grid")) {
                    version = DriveVersionEnum.WIND_GRID;
                }
            }
            else if (firmware.Contains("ds2020")) {
                swConfig = SoftwareConfiguration.DS2020;
            }
            else if (firmware.Contains("dr2020")) {
                swConfig = SoftwareConfiguration.DR2020;
            }
            else if (firmware.Contains("di2020")) {
                swConfig = SoftwareConfiguration.DI2020;
            }

            XmlDocument xmldoc = new XmlDocument();
            XmlNode docNode = xmldoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmldoc.AppendChild(docNode);
            XmlElement rootNode = xmldoc.CreateElement("Configuration");
            xmldoc.AppendChild(rootNode);
            XmlElement firmwareElement = xmldoc.CreateElement("FirmwareVersion");
            XmlAttribute firmwareAttribute = xmldoc.CreateAttribute("ID");
            firmwareAttribute.Value = (string)this.axis.ODAxis.findObject("mansfwver").getValue();
            firmwareElement.Attributes.Append(firmwareAttribute);
            rootNode.AppendChild(firmwareElement);
            XmlElement paramsNode = xmldoc.CreateElement("Parameters");
            rootNode.AppendChild(paramsNode);
            // AppendEntry applies the same filter as UpdateAndAppendEntry but reads locally held
            // values.
            foreach (ODEntry entry in axis.ODAxis.GetObjectList()) {
                if (!(entry.hasSubEntries())) {
                    XmlElement param_entry = AppendEntry(entry, xmldoc);
                    if (param_entry != null) {
                        paramsNode.AppendChild(param_entry);
                    }
                }
                else {
                    foreach (ODSubEntry subEntry in entry.subNodes) {
                        XmlElement param_entry = AppendEntry(subEntry, xmldoc);
                        if (param_entry != null) {
                            paramsNode.AppendChild(param_entry);
                        }
                    }
                }
            }

            XmlNode prevElement = null;

            Transducer transducerConf_1 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            Transducer transducerConf_2 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);
            Transducer transducerConf_3 = new Transducer(TransucerTypeEnum.NO_TRANSDUCER, 0);

            foreach (XmlNode file_tranducer in (xmldoc.GetElementsByTagName("Param"))) {
                if (file_tranducer.Attributes != null && file_tranducer.Attributes.Count != 0) {
                    if (file_tranducer.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc")) {
                        prevElement = file_tranducer;
                        string id_t = file_tranducer.Attributes.GetNamedItem("ID").Value;
                        string value_t = file_tranducer.Attributes.GetNamedItem("value").Value;
                        ODEntry entryChange = axis.ODAxis.findObject(id_t);
                        ODEntry auxChange = (ODEntry)entryChange.Clone();
                        auxChange.setStringValue(value_t);

                        ushort[] checkValue = (ushort[])entryChange.getValue();
                        string intfVal_t = string.Empty;

                        // For ds2020, dr2020 and di2020 the array is normalised to one 104-word
                        // block and only interface 0 is written; for other firmware three blocks
                        // are parsed, so the array needs at least 312 words.
                        if (swConfig == SoftwareConfiguration.DS2020 || swConfig == SoftwareConfiguration.DR2020 || swConfig == SoftwareConfiguration.DI2020) {
                            checkValue = CheckArrayItemsForDS2020(checkValue);
                            transducerConf_3 = new Transducer(checkValue, 0);
                            intfVal_t = transducerConf_3.generateFileValue(version);
                        }
                        else {
                            transducerConf_3 = new Transducer(checkValue, 0);
                            transducerConf_2 = new Transducer(checkValue, 1);
                            transducerConf_1 = new Transducer(checkValue, 2);
                            intfVal_t = transducerConf_3.generateFileValue(version) + ", " + transducerConf_2.generateFileValue(version) + ", " + transducerConf_1.generateFileValue(version);
                        }

                        file_tranducer.Attributes.GetNamedItem("value").Value = intfVal_t;

                    }
                }
            }

            List<Transducer> notTransducerList = new List<Transducer>();
            for (int j = 0; j < 3; j++) {
                notTransducerList.Add(new Transducer(TransucerTypeEnum.NO_TRANSDUCER, j));
            }

            // The insertions below require that a drvtrdstc Param was found above, since
            // prevElement is used directly.
            List<XmlElement> notTransduce = CreateTransducersSequence(xmldoc, notTransducerList);
            foreach (XmlElement notTransducer in notTransduce) {
                prevElement.ParentNode.InsertBefore(notTransducer, prevElement);
            }

            List<Transducer> notTransducerList_1 = new List<Transducer>();
            if (transducerConf_2.Type == TransucerTypeEnum.STEGMANN_ENCODER || transducerConf_2.Type == TransucerTypeEnum.ENDAT22) {
                notTransducerList_1.Add(transducerConf_2);
                List<XmlElement> notTransduce_1 = CreateTransducersSequence(xmldoc, notTransducerList_1);
                prevElement.ParentNode.InsertAfter(notTransduce_1[1], prevElement);
                prevElement.ParentNode.InsertAfter(notTransduce_1[0], prevElement);
            }

            List<Transducer> notTransducerList_2 = new List<Transducer>();
            if (transducerConf_1.Type == TransucerTypeEnum.STEGMANN_ENCODER || transducerConf_1.Type == TransucerTypeEnum.ENDAT22) {
                notTransducerList_2.Add(transducerConf_1);
                List<XmlElement> notTransduce_2 = CreateTransducersSequence(xmldoc, notTransducerList_2);
                prevElement.ParentNode.InsertAfter(notTransduce_2[1], prevElement);
                prevElement.ParentNode.InsertAfter(notTransduce_2[0], prevElement);
            }

            XmlNode prevElement_2 = null;
            LinkedList<XmlNode> buffer_2 = new LinkedList<XmlNode>();
            // This is the same reordering as in SaveConfiguration: the result is anchor,
            // aux1_in_select, then the sensorSelectionCode elements, and the filterType parameters
            // are placed after poleDump[6].
            foreach (XmlNode sensorSelectionCode in (xmldoc.GetElementsByTagName("Param"))) {
                if (sensorSelectionCode.Attributes != null && sensorSelectionCode.Attributes.Count != 0) {
                    if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("sensorSelectionCode")) {
                        buffer_2.AddFirst(sensorSelectionCode);
                    }
                    else if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") || sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc")) {
                        prevElement_2 = sensorSelectionCode;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_2) {
                bufferNode.ParentNode.RemoveChild(bufferNode);
                prevElement_2.ParentNode.InsertAfter(bufferNode, prevElement_2);
            }

            XmlNode prevElement_3 = null;
            LinkedList<XmlNode> buffer_3 = new LinkedList<XmlNode>();
            foreach (XmlNode sensorSelectionCode in (xmldoc.GetElementsByTagName("Param"))) {
                if (sensorSelectionCode.Attributes != null && sensorSelectionCode.Attributes.Count != 0) {
                    if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select") || sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("aux1_in_select")) {
                        buffer_3.AddFirst(sensorSelectionCode);
                    }
                    else if (sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdtyp") || sensorSelectionCode.Attributes.GetNamedItem("ID").Value.Equals("drvtrdstc")) {
                        prevElement_3 = sensorSelectionCode;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_3) {
                bufferNode.ParentNode.RemoveChild(bufferNode);
                prevElement_3.ParentNode.InsertAfter(bufferNode, prevElement_3);
            }

            XmlNode prevElement_4 = null;
            LinkedList<XmlNode> buffer_4 = new LinkedList<XmlNode>();
            foreach (XmlNode filterType in (xmldoc.GetElementsByTagName("Param"))) {
                if (filterType.Attributes != null && filterType.Attributes.Count != 0) {
                    if (filterType.Attributes.GetNamedItem("ID").Value.StartsWith("filterType")) {
                        buffer_4.AddFirst(filterType);
                    }
                    else if (filterType.Attributes.GetNamedItem("ID").Value.Equals("poleDump[6]")) {
                        prevElement_4 = filterType;
                    }
                }
            }
            foreach (XmlNode bufferNode in buffer_4) {
                bufferNode.ParentNode.RemoveChild(bufferNode);
                prevElement_4.ParentNode.InsertAfter(bufferNode, prevElement_4);
            }

            return xmldoc;
        }

        /// <summary>
        /// Returns the input itself when it is exactly 104 words. Otherwise it returns a new
        /// 104-word array with words 0-95 copied and 96-103 zero, so a 312-word array keeps only
        /// the first 96 words of block 0. Input shorter than 96 words throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static ushort[] CheckArrayItemsForDS2020(ushort[] valueToCheck) {
            ushort[] valueChecked = new ushort[104];
            if (valueToCheck.Length == 104)  {
                valueChecked = valueToCheck;
            }
            else {
                for (int i = 0; i < 104; i++) {
                    if (i < 96) {
                        valueChecked[i] = valueToCheck[i];
                    }
                    else {
                        valueChecked[i] = 0;
                    }
                }
            }        
            return valueChecked;
        }

        /// <summary>
        /// Emits two Param elements per transducer, drvtrdnum then drvtrdtyp, so the list has twice
        /// as many items as config; callers that pass one transducer read items 0 and 1.
        /// </summary>
        private static List<XmlElement> CreateTransducersSequence(XmlDocument xmldoc, List<Transducer> config) {
            List<XmlElement> list = new List<XmlElement>();

            foreach (Transducer conf in config) {
                XmlElement intfNum_t = xmldoc.CreateElement("Param");

                XmlAttribute id_nam_it = xmldoc.CreateAttribute("ID");
                id_nam_it.Value = "drvtrdnum";

                XmlAttribute type_nam_it = xmldoc.CreateAttribute("type");
                type_nam_it.Value = "UINT08";

                XmlAttribute value_nam_it = xmldoc.CreateAttribute("value");
                // drvtrdnum is one-based while the note uses the zero-based interface: ItfNumber 0
                // gives value 1 and note "Select Interface 0".
                value_nam_it.Value = (conf.ItfNumber + 1).ToString();

                XmlAttribute note_nam_it = xmldoc.CreateAttribute("note");
                note_nam_it.Value = "Select Interface " + conf.ItfNumber.ToString();

                intfNum_t.Attributes.Append(id_nam_it);
                intfNum_t.Attributes.Append(type_nam_it);
                intfNum_t.Attributes.Append(value_nam_it);
                intfNum_t.Attributes.Append(note_nam_it);
                list.Add(intfNum_t);


                XmlElement intfTyp_t = xmldoc.CreateElement("Param");

                XmlAttribute id_typ_it = xmldoc.CreateAttribute("ID");
                id_typ_it.Value = "drvtrdtyp";

                XmlAttribute type_typ_it = xmldoc.CreateAttribute("type");
                type_typ_it.Value = "INT08";

                XmlAttribute value_typ_it = xmldoc.CreateAttribute("value");
                // The type is written as the numeric value of the enum.
                value_typ_it.Value = ((ushort)conf.Type).ToString();

                XmlAttribute note_typ_it = xmldoc.CreateAttribute("note");
                // NO_TRANSDUCER gets a Reset note and any other type a Set note.
                if (conf.Type == TransucerTypeEnum.NO_TRANSDUCER) {
                    note_typ_it.Value = "Reset Interface " + conf.ItfNumber.ToString();
                }
                else {
                    note_typ_it.Value = "Set Interface " + conf.ItfNumber.ToString();
                }

                intfTyp_t.Attributes.Append(id_typ_it);
                intfTyp_t.Attributes.Append(type_typ_it);
                intfTyp_t.Attributes.Append(value_typ_it);
                intfTyp_t.Attributes.Append(note_typ_it);
                list.Add(intfTyp_t);
            }
            return list;
        }

        /// <summary>
        /// Emits only entries stored in RAM_MEMORY that belong to LogicBlock.APPLICATION, skipping
        /// interpSubmodeSelect[0] and filterTypeNum; a null entry also yields null. The entry is
        /// uploaded first so SaveableParameter captures the drive's value, or the old local value
        /// if the upload failed, since ReadUpdated ignores its result code.
        /// </summary>
        private XmlElement UpdateAndAppendEntry(ODEntry entry, XmlDocument xmldoc) {
            if (entry == null || entry.StorageType != StorageType.RAM_MEMORY || entry.LogicBlock != LogicBlock.APPLICATION || entry.ID.Equals("interpSubmodeSelect[0]") || entry.ID.Equals("filterTypeNum")) {
                return null;}
            this.ReadUpdated(entry.ID);
            SaveableParameter param = new SaveableParameter(entry);
            XmlElement retNode = xmldoc.CreateElement("Param");
            XmlAttribute idAttribute = xmldoc.CreateAttribute("ID");
            idAttribute.Value = param.Name;
            XmlAttribute typeAttribute = xmldoc.CreateAttribute("type");
            typeAttribute.Value = param.Type;
            XmlAttribute valueAttibute = xmldoc.CreateAttribute("value");            
            // Arrays become comma-separated text, so [1, 2, 3] gives "1, 2, 3"; other values use
            // ToString.
            if (param.Value is Array) {
                valueAttibute.Value = ConvertArray.ArrayToString((System.Collections.IList)param.Value, ", ");
            }
            else {
                valueAttibute.Value = param.Value.ToString();}
            XmlAttribute noteAttribute = xmldoc.CreateAttribute("note");
            // The note is always empty, as SaveableParameter sets it that way.
            noteAttribute.Value = param.Note;
            retNode.Attributes.Append(idAttribute);
            retNode.Attributes.Append(typeAttribute);
            retNode.Attributes.Append(valueAttibute);
            retNode.Attributes.Append(noteAttribute);
            return retNode;
        }

        /// <summary>
        /// Uses the same filter and output as UpdateAndAppendEntry, but without any upload: Read
        /// only looks up the local value, so the element reflects what the dictionary already
        /// holds.
        /// </summary>
        private XmlElement AppendEntry(ODEntry entry, XmlDocument xmldoc)  {
            if (entry == null || entry.StorageType != StorageType.RAM_MEMORY || entry.LogicBlock != LogicBlock.APPLICATION || entry.ID.Equals("interpSubmodeSelect[0]") || entry.ID.Equals("filterTypeNum")) {
                return null;}
            Read(entry.ID);

            SaveableParameter param = new SaveableParameter(entry);
            XmlElement retNode = xmldoc.CreateElement("Param");
            XmlAttribute idAttribute = xmldoc.CreateAttribute("ID");
            idAttribute.Value = param.Name;
            XmlAttribute typeAttribute = xmldoc.CreateAttribute("type");
            typeAttribute.Value = param.Type;
            XmlAttribute valueAttibute = xmldoc.CreateAttribute("value");
            if (param.Value is Array)  {
                valueAttibute.Value = ConvertArray.ArrayToString((System.Collections.IList)param.Value, ", ");
            }
            else {
                valueAttibute.Value = param.Value.ToString();}
            XmlAttribute noteAttribute = xmldoc.CreateAttribute("note");
            noteAttribute.Value = param.Note;
            retNode.Attributes.Append(idAttribute);
            retNode.Attributes.Append(typeAttribute);
            retNode.Attributes.Append(valueAttibute);
            retNode.Attributes.Append(noteAttribute);
            return retNode;
        }
        /*
         * Writes directly to the drive using SDO protocol
         */
        public bool Write(string object_ID, object value) {
            // Returns false for an unknown ID without contacting the drive. Otherwise the download
            // result maps as in StoreParams, with SDO_OFFLINE counted as success, and the download
            // uses whatever Timeout the handler currently has.
            ODEntry entry = axis.ODAxis.findObject(object_ID);
            if (entry == null) {
                return false;}
            switch (axis.SdoHandler.SDODownload(entry, value)) {
                case SDOhandler.SDO_CONFIRMED: { return true; }
                case SDOhandler.SDO_ABORTED: { return false; }
                case SDOhandler.SDO_TIMEOUT: { return false; }
                case SDOhandler.SDO_GENERAL_ERROR: { return false; }
                case SDOhandler.SDO_OFFLINE: { return true; }
                case SDOhandler.SDO_TRANSMIT_ERROR: { return false; }
                default: { return false; }
            }
        }
        /*
         * Reads from RAM the latest value
         */
        public object Read(string object_ID) {
            // Returns the dictionary's current value with no SDO traffic, or null for an unknown
            // ID.
            ODEntry entry = axis.ODAxis.findObject(object_ID);
            if (entry == null) {return null;
            }
            return entry.getValue();
        }
        /*
         * Reads updated values from RAM
         */
        public object ReadUpdated(string object_ID)  {
            // Uploads the entry before returning it, but the result code is not acted on: on
            // timeout, abort or offline the previously held value is returned as if it were fresh.
            // Unknown IDs give null.
            ODEntry entry = axis.ODAxis.findObject(object_ID);
            if (entry == null) {return null;}
            switch (axis.SdoHandler.SDOUpload(entry)) {
                case SDOhandler.SDO_CONFIRMED: { break;}
            }
            return entry.getValue();
        } 
    }
}
