/*
 * Converts a saved parameter XML document to the layout of the firmware version the drive axis
 * reports, running as the method of a wait dialog. The constructor registers a delegate that calls
 * ConvertDocument and reports success only when a different document came back. ConvertDocument
 * makes sure the version's dictionary XML exists in a per-user temp folder, copying and unpacking
 * a .zhm archive through CopyZhmFileToTempDir and UnZipZhmFile when needed. It then builds a new
 * configuration from that dictionary, copies matching parameter values across and rebuilds the
 * drvtrdtyp/drvtrdnum entries. When a needed file is missing, the original document is returned
 * unchanged.
 */
namespace Valrolor.DriveManager.ViewModel.Utilities
{
    using log4net;
    using Valrolor.DriveManager.Model;
    using Valrolor.DriveManager.Resources;
    using Valrolor.DriveManager.Service;
    using Valrolor.IO.CANopen;
    using Valrolor.Parser;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Xml;
    using Xceed.Wpf.Toolkit;
    using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

    internal class ConversionTool : WaitDialogViewModel
    {
        private static readonly ILog log = LogManager.GetLogger("ConversionTool");
        /// <summary>
        /// Static and reassigned by every constructor call, so it refers to the delegate of the
        /// most recently created instance.
        /// </summary>
        private static WaitDialogMethod convertParams;
        private XmlDocument convertedDoc;

        /// <summary>
        /// Incremented once per old Param compared in ConvertDocument and never reset here; as a
        /// ushort it wraps after 65535, which 300 new × 300 old parameters (90,000 comparisons)
        /// already exceed.
        /// </summary>
        public ushort IDCounter;

        private DriveAxis Axis;

        public XmlDocument ConvertedDoc =>
            this.convertedDoc;

        public XmlDocument XmlDocument
        {
            get;
            set;
        }

        public SoftwareVersion CurrentVersion
        {
            get;
            set;
        }

        public ConversionTool(XmlDocument xmldoc, SoftwareVersion currentVersion, DriveAxis axis) : base(DialogTypeEnum.ConversionParameters)
        {
            // Compares references: every failure path of ConvertDocument returns this.XmlDocument
            // itself, so the dialog gets false then and true only for a newly built document.
            convertParams = new WaitDialogMethod(() => {
                this.convertedDoc = this.ConvertDocument();

                return (this.convertedDoc != this.XmlDocument);
            });
            base.Method = convertParams;
            this.XmlDocument = xmldoc;
            this.CurrentVersion = currentVersion;
            this.Axis = axis;
        }

        public XmlDocument ConvertDocument()
        {
            XmlDocument target = new XmlDocument();
            Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            // The version string read from the axis names both the temp subfolder and the files: a
            // value V means Version\V\V.xml, with the archive V.zhm one level up in Version\.
            string version = (string) this.Axis.OD.findObject("mansfwver").getValue();
            string versionDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\" + version + @"\";
            XmlParser parser = new XmlParser();
            try
            {
                XmlNode referenceNode;
                log.Info("Converting Parameters");
                // Order matters: the archive is copied into the temp Version folder only if it is
                // absent there, then extracted whenever the XML is missing; GetFullPath with ..\
                // resolves to that Version folder.
                if (!File.Exists(versionDir + version + ".xml"))
                {
                    if (!File.Exists(Path.GetFullPath(versionDir + @"..\") + version + ".zhm"))
                    {
                        this.CopyZhmFileToTempDir(version);
                    }
                    this.UnZipZhmFile(Path.GetFullPath(versionDir + @"..\") + version + ".zhm", version);
                }
                if (!File.Exists(versionDir + version + ".xml") && File.Exists(Path.GetFullPath(versionDir + @"..\") + version + ".zhm"))
                {
                    new BootLoader.HexFile.HexFileManager().HashZipManager(Path.GetFullPath(versionDir + @"..\"), version + ".zhm");
                }
                if (File.Exists(versionDir + version + ".xml"))
                {
                    // A separate axis built from the parsed dictionary feeds ConfigurationHandler,
                    // which returns the target document; this.Axis is not used for it.
                    parser.parseOD(versionDir + version + ".xml");
                    DriveAxis axis1 = new DriveAxis(parser.getObjectDictionary().First.Value, parser.getBasicObjectList(), null, null, null);
                    AxisDataService service = new AxisDataService();
                    ((IAxisDataService) service).Axis = axis1;
                    target = ConfigurationHandler.CreateConfigurationScheleton(service, this.CurrentVersion.Configuration);
                    foreach (XmlElement elemElement in target.GetElementsByTagName("Param"))
                    {
                        string attribute = elemElement.GetAttribute("ID");
                        // The progress message changes per parameter, followed by a 50 ms pause,
                        // so 200 parameters take at least 10 s.
                        base.OperationMsgType = UIStrings.labelLogInfoConvertingParameter + " " + attribute + " ...";
                        Thread.Sleep(50);
                        // drvtrdtyp and drvtrdnum keep their new values here and are handled in
                        // the second phase. For every other ID the old document is scanned fully,
                        // so if an ID occurs twice the last old value wins.
                        if (!(attribute.Equals("drvtrdtyp") || attribute.Equals("drvtrdnum")))
                        {
                            foreach (XmlElement oldElem in this.XmlDocument.GetElementsByTagName("Param"))
                            {
                                this.IDCounter = (ushort)(this.IDCounter + 1);
                                if (oldElem.GetAttribute("ID") == attribute)
                                {
                                    elemElement.SetAttribute("value", oldElem.GetAttribute("value"));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Still no XML after unpacking: the input goes back unchanged, which the
                    // delegate reports as failure.
                    return this.XmlDocument;
                }
                // Second phase: drvtrdstc is the insertion anchor, and the target's drvtrdtyp and
                // drvtrdnum elements are cloned as templates; all three must exist in target for
                // the inserts below.
                referenceNode = null;
                XmlElement newElem = null;
                XmlElement toClone = null;
                IEnumerator enumerator = target.GetElementsByTagName("Param").GetEnumerator();
                while (enumerator.MoveNext())
                {
                    XmlElement elem = (XmlElement) enumerator.Current;
                    string id = elem.GetAttribute("ID");
                    if (id == "drvtrdstc")
                    {
                        referenceNode = elem;
                        continue;
                    }
                    if (id == "drvtrdtyp")
                    {
                        toClone = (XmlElement) elem.Clone();
                        continue;
                    }
                    if (id == "drvtrdnum")
                    {
                        newElem = (XmlElement) elem.Clone();
                    }
                }
                enumerator = this.XmlDocument.GetElementsByTagName("Param").GetEnumerator();
                XmlElement currEntry = null;
                XmlElement numEntry = null;
                // numEntry keeps the last drvtrdnum seen, so in the old document a drvtrdnum entry
                // must come before any drvtrdtyp entry with a nonzero value.
                while (enumerator.MoveNext())
                {
                    currEntry = (XmlElement) enumerator.Current;
                    string oldId = currEntry.GetAttribute("ID");
                    if (oldId == "drvtrdnum")
                    {
                        numEntry = (XmlElement) enumerator.Current;
                        continue;
                    }
                    sbyte valueread = 0;
                    // Only a drvtrdtyp value that parses as sbyte and is nonzero, e.g. "3" but not
                    // "0" or "abc", triggers insertion.
                    if ((oldId == "drvtrdtyp") && sbyte.TryParse(((XmlElement) enumerator.Current).GetAttribute("value"), out valueread) && (valueread != 0))
                    {
                        currEntry = (XmlElement) enumerator.Current;
                        toClone.SetAttribute("value", currEntry.GetAttribute("value"));
                        toClone.SetAttribute("note", currEntry.GetAttribute("note"));
                        // Both inserts go right after the anchor, so the number element ends up
                        // first and the type element second. The same two clones are reused, and
                        // InsertAfter moves a node already in the tree, so a later qualifying
                        // entry relocates them and overwrites their value and note.
                        referenceNode.ParentNode.InsertAfter(toClone, referenceNode);
                        newElem.SetAttribute("value", numEntry.GetAttribute("value"));
                        newElem.SetAttribute("note", numEntry.GetAttribute("note"));
                        referenceNode.ParentNode.InsertAfter(newElem, referenceNode);
                    }
                }
            }
            catch (FileNotFoundException)
            {
                // A missing file during parsing or building shows a dialog and falls back to the
                // unconverted document.
                MessageBox.Show(System.Windows.Application.Current.MainWindow, UIStrings.DlgShowImpossibleToConvertText, UIStrings.DlgShowImpossibleToConvertTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return this.XmlDocument;
            }
            return target;
        }

        /// <summary>
        /// For each file in the executable's Version folder whose name contains Version and ends in
        /// .zhm, copies Version.zhm itself to the temp Version folder. File.Copy does not
        /// overwrite, so an existing target throws; every exception is shown and swallowed, and
        /// ConvertDocument checks the files again afterwards.
        /// </summary>
        private void CopyZhmFileToTempDir(string Version)
        {
            string sourceDir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + @"\Version\";
            string tempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\";
            try
            {
                foreach (string file in Directory.GetFiles(sourceDir, "*" + Version + "*.zhm"))
                {
                    File.Copy(sourceDir + Version + ".zhm", tempDir + Version + ".zhm");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow, exception.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Extracts the whole archive into the temp Version\&lt;Version&gt;\ folder, the same
        /// folder ConvertDocument reads the XML from, overwriting existing files; errors are shown
        /// and swallowed.
        /// </summary>
        private void UnZipZhmFile(string FilePath, string Version)
        {
            string tempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\";
            try
            {
                Ionic.Zip.ZipFile zipFile = Ionic.Zip.ZipFile.Read(FilePath);
                zipFile.ExtractAll(tempDir + Version + @"\", Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                zipFile.Dispose();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
