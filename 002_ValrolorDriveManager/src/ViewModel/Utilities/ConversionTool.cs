/*
 * Converts a parameter set read from the drive (XmlDocument) into the parameter layout of the
 * current software version. ConvertDocument reads the version the drive reports and makes sure
 * that version's object dictionary XML is extracted into a cache folder under the user's TEMP
 * directory, copying and unzipping its .zhm package when needed. It then builds an empty
 * configuration skeleton from that dictionary, copies each parameter value across by ID, and
 * re-inserts drvtrdtyp and drvtrdnum after drvtrdstc. The constructor wires ConvertDocument into
 * the wait dialog's Method, whose boolean result tells the dialog whether a new document was
 * produced; the result is read through ConvertedDoc.
 */
using log4net;
using System;
using System.Linq;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Xml;
using System.IO;
using Valrolor.Parser;
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Service;
using System.Diagnostics;
using BootLoaderCAN.HexFile;
using Ionic.Zip;
using System.Collections;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel.Utilities
{
    class ConversionTool : WaitDialogViewModel
    {
        #region [Variables and Properties]

        private static readonly ILog log = LogManager.GetLogger("ConversionTool");

        /// <summary>
        /// Static, so every ConversionTool instance shares it and each constructor replaces the
        /// previous delegate; Method holds the same reference.
        /// </summary>
        static WaitDialogMethod convertParams;

        /// <summary>
        /// Stays null until the wait dialog runs Method; it then holds either the new skeleton or
        /// the input XmlDocument itself when conversion fell back.
        /// </summary>
        private XmlDocument convertedDoc = null;		
	
        public XmlDocument ConvertedDoc {
            get { return convertedDoc; }
        }

        public XmlDocument XmlDocument { get; set; }
        public SoftwareVersion CurrentVersion { get; set; }


        /// <summary>
        /// Counts every source Param visited during the value copy, that is the skeleton Param
        /// count (minus the two skipped IDs) times the source Param count; nothing here resets it.
        /// </summary>
        public ushort IDCounter = 0;
        private DriveAxis Axis;

        #endregion [Variables]

        public ConversionTool(XmlDocument xmldoc, SoftwareVersion currentVersion, DriveAxis axis) : base(DialogTypeEnum.ConversionParameters)
        {

            // Converter Method
            convertParams = () =>
                {
                    convertedDoc = ConvertDocument();

                    // Reference comparison: every fallback path of ConvertDocument returns the
                    // input XmlDocument, so the delegate yields false there and true only when a
                    // fresh skeleton was filled.
                    return !(convertedDoc == XmlDocument);
                };

            Method = convertParams;

            XmlDocument = xmldoc;
            CurrentVersion = currentVersion;
            Axis = axis;
        }

        /// <summary>
        /// Method to converting downloaded drive configuration to local defined version
        /// </summary>
        /// <returns>converted xml document</returns>
        public XmlDocument ConvertDocument()
        {
            IEnumerator target;
            XmlDocument doc =  new XmlDocument();

            string currentPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            //Define Properties from CUR Drive:
            string ManSWVerCUR = (string)Axis.OD.findObject("mansfwver").getValue();

            string tmpPath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\" + ManSWVerCUR + @"\";

            XmlParser Parser = new XmlParser();

            try
            {
                log.Info("Converting Parameters");

                // Lookup order: use an already extracted V.xml; otherwise take V.zhm from the
                // parent Version folder, first copying it there from the program's Version folder
                // if it is absent, and extract it.
                if (!File.Exists(tmpPath + ManSWVerCUR+ ".xml"))
                {
                    if (!File.Exists(Path.GetFullPath(tmpPath + @"..\") + ManSWVerCUR + ".zhm"))
                    {
                        CopyZhmFileToTempDir(ManSWVerCUR);
                    }

                    UnZipZhmFile(Path.GetFullPath(tmpPath + @"..\") + ManSWVerCUR + ".zhm", ManSWVerCUR);
                }

                // If extraction still produced no V.xml but the package is present,
                // HexFileManager.HashZipManager is called with the folder and package name before
                // the XML is checked once more.
                if (!File.Exists(tmpPath + ManSWVerCUR + ".xml") && File.Exists(Path.GetFullPath(tmpPath + @"..\") + ManSWVerCUR + ".zhm"))
                {

                    HexFileManager hfm = new HexFileManager();
                    hfm.HashZipManager(Path.GetFullPath(tmpPath + @"..\"), ManSWVerCUR + ".zhm");
                }

                if (File.Exists(tmpPath + ManSWVerCUR + ".xml"))
                {
                    // Only the first object dictionary the parser returns is used to build a
                    // temporary axis; the skeleton is generated from it with the configuration of
                    // CurrentVersion, and its Param values are then overwritten from the drive's
                    // document.
                    Parser.parseOD(tmpPath + ManSWVerCUR + ".xml");
                    DriveAxis axis = new DriveAxis(Parser.getObjectDictionary().First.Value, Parser.getBasicObjectList());
                    
                    AxisDataService service = new AxisDataService();
                    ((IAxisDataService)service).Axis = axis;
                    doc = ConfigurationHandler.CreateConfigurationScheleton(service, CurrentVersion.Configuration);

                    IEnumerator enumerator;

                    // Each skeleton Param is matched against every source Param by ID; when
                    // several match, the last one's value stays, and an ID missing from the source
                    // keeps the skeleton's default.
                    foreach (XmlElement param in doc.GetElementsByTagName(@"Param"))
                    {
                        String tempAttribute = param.GetAttribute(@"ID");

                        this.OperationMsgType = Resources.UIStrings.labelLogInfoConvertingParameter 
                                                + " " + tempAttribute + " ...";
                        // A 50 ms pause follows each progress message, so 200 skeleton parameters
                        // add about 10 seconds to the conversion.
                        System.Threading.Thread.Sleep(50);

                        // These two IDs are left out of the value copy; the block after the try
                        // places them.
                        if (!tempAttribute.Equals(@"drvtrdtyp") && !tempAttribute.Equals(@"drvtrdnum"))
                        {

                            enumerator = XmlDocument.GetElementsByTagName(@"Param").GetEnumerator();

                            while (enumerator.MoveNext())
                            {
                                ++this.IDCounter;

                                XmlElement node = (XmlElement)enumerator.Current;
                                if (node.GetAttribute("ID") == tempAttribute)
                                {
                                    param.SetAttribute("value", node.GetAttribute("value"));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No dictionary XML could be found for the drive's version, so the input is
                    // returned unchanged and the dialog's delegate reports false.
                    return XmlDocument;
                }
            }
            catch (FileNotFoundException)
            {
                // Exception types other than FileNotFoundException are not caught here and leave
                // ConvertDocument.
                MessageBox.Show(Application.Current.MainWindow, Resources.UIStrings.DlgShowImpossibleToConvertText, Resources.UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return XmlDocument;
            }


            /*TRAIN CONVERSION FROM <=2.6 SOFTWARES*/

            XmlElement cachedContartorNode = null;
            // First pass over the new skeleton: drvtrdstc is kept by reference as the insertion
            // anchor, while drvtrdtyp and drvtrdnum are kept so they can be filled and moved
            // after it; with repeated IDs the last occurrence wins.
            XmlElement cachedDrvTrdTypeNode = null;
            XmlElement cachedDrvTrdNumNode = null;

            target = doc.GetElementsByTagName(@"Param").GetEnumerator();
            while (target.MoveNext())
            {
                XmlElement currentNode = (XmlElement)target.Current;
                string tempAttribute = currentNode.GetAttribute(@"ID");
                if (tempAttribute == @"drvtrdstc")
                {
                    cachedContartorNode = currentNode;
                }
                else if (tempAttribute == @"drvtrdtyp")
                {
                    cachedDrvTrdTypeNode = currentNode;
                }
                else if (tempAttribute == @"drvtrdnum")
                {
                    cachedDrvTrdNumNode = currentNode;
                }
            }

            // Second pass, over the drive's document. drvtrdnum is looked up beforehand and also
            // remembered when met before drvtrdtyp; if it is absent the skeleton's value stays.
            target = XmlDocument.GetElementsByTagName(@"Param").GetEnumerator();
            XmlElement newparam = null;
            XmlElement drvTrdNumVal = XmlDocument.GetElementsByTagName(@"Param").Cast<XmlElement>().LastOrDefault(e => e.GetAttribute("ID") == "drvtrdnum");

            System.SByte convertedParameterValue;

            while (target.MoveNext())
            {
                newparam = (XmlElement)target.Current;
                String tempAttribute = newparam.GetAttribute("ID");

                if (tempAttribute == "drvtrdnum")
                {
                    drvTrdNumVal = (XmlElement)target.Current;
                    continue;
                }

                // Insertion happens only when drvtrdtyp parses as a nonzero sbyte: "3" inserts,
                // "0" does not, and "200" fails TryParse as out of range and does not.
                if ((tempAttribute == "drvtrdtyp")
                        && SByte.TryParse(((XmlElement)target.Current).GetAttribute("value"), out convertedParameterValue)
                        && convertedParameterValue != 0)
                {
                    newparam = (XmlElement)target.Current;
                    cachedDrvTrdTypeNode.SetAttribute("value", newparam.GetAttribute("value"));
                    cachedDrvTrdTypeNode.SetAttribute("note", newparam.GetAttribute("note"));
                    cachedContartorNode.ParentNode.InsertAfter(cachedDrvTrdTypeNode, cachedContartorNode);

                    if (drvTrdNumVal != null)
                    {
                        cachedDrvTrdNumNode.SetAttribute("value", drvTrdNumVal.GetAttribute("value"));
                        cachedDrvTrdNumNode.SetAttribute("note", drvTrdNumVal.GetAttribute("note"));
                    }
                    // Both nodes go directly after drvtrdstc, the number second, so the resulting
                    // order is drvtrdstc, drvtrdnum, drvtrdtyp.
                    cachedContartorNode.ParentNode.InsertAfter(cachedDrvTrdNumNode, cachedContartorNode);
                    continue;
                }
            }
            /*TRAIN CONVERSION FROM <=2.6 SOFTWARES*/

            return doc;
        }
        /// <summary>
        /// Copies V.zhm from the Version folder beside the executable into the cache's Version
        /// folder when the search finds V.zhm. Errors, such as a missing
        /// folder, are shown in a message box and not rethrown, so ConvertDocument carries on and
        /// then finds no XML.
        /// </summary>
        private void CopyZhmFileToTempDir(String Version)
        {
            string currentPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string FilePath = currentPath + "\\Version\\";
            string tempPath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\";

            try
            {
               foreach( var ImageFile in Directory.GetFiles(FilePath, Version + ".zhm"))
                {
                    File.Copy(FilePath + Version + ".zhm", tempPath + Version + ".zhm");
                }
                
            }
            catch (Exception ex)
            {

                MessageBox.Show(Application.Current.MainWindow, ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Extracts every entry of the package into the V subfolder of the cache, overwriting
        /// existing files; errors are shown and swallowed as in CopyZhmFileToTempDir.
        /// </summary>
        private void UnZipZhmFile(String FilePath, String Version)
        {
            string tempPath = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\";
            try
            {
                using (ZipFile ZFile = ZipFile.Read(FilePath))
                {
                    ZFile.ExtractAll(tempPath + Version + @"\", ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
