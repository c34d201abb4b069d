/*
 * Unpacks a zipped firmware package into a per-user temp folder, reads the hash and version from
 * its Version.xml, and compares the SHA-512 of the packed .hex file against that hash.
 * HashZipManager runs the whole chain for .zhfm and .zhm archives and passes any other file
 * straight through, while FWVersion only unpacks and reads the version. The steps share state
 * through instance fields. ZipUnpacking sets UnArchivedPath, ReadHfmFile fills ReadHashFromXmlFile
 * and Version, and checkHashFile sets CorrectPath and IsHashesEqual, so they must run in that
 * order. IsFwEqual reports the last hash check and is false before any check.
 */
using System;
using System.Linq;

using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Windows;
using Ionic.Zip;

namespace BootLoaderEtherCAT.HexFile
{
    public class HexFileManager
    {
        private string SafeFileName = string.Empty;    
        public string UnArchivedPath = string.Empty;
        public string UnArchivedFileName = string.Empty;
        public string UnArchivedCfgFileName = string.Empty;
        private string ReadHashFromXmlFile = string.Empty;
        private string ConvertedHash = string.Empty;
        private string CorrectPath = string.Empty;
        private string Version = string.Empty;
        private string UnzippedFolder = string.Empty;
        private bool IsHashesEqual = false;
        /// <summary>
        /// Extraction root built from the user-level TEMP variable; CheckValrolorTempDir creates
        /// these folders before an archive is copied here.
        /// </summary>
        private string TempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\BootLoaderEtherCAT\Version\";


        /// <summary>
        /// Returns the path the loader should use: the extracted .hex file for an archive, or
        /// FilePath itself for any other file. The extension is cut off to name the extraction
        /// folder, e.g. "drive.zhfm" (10 characters) loses 5 to give "drive", while ".zhm" loses 4.
        /// </summary>
        public string HashZipManager(string FilePath, string SafeFileName)
        {
            this.SafeFileName = SafeFileName;
            if (SafeFileName.Contains(".zhfm"))
            {
                this.UnArchivedFileName = SafeFileName.Substring(0, SafeFileName.Length - 5);
                this.UnArchivedCfgFileName = this.UnArchivedFileName.Substring(0, SafeFileName.Length - 5);
            }
            if (SafeFileName.Contains(".zhm"))
            {
                this.UnArchivedFileName = SafeFileName.Substring(0, SafeFileName.Length - 4);
                this.UnArchivedCfgFileName = this.UnArchivedFileName.Substring(0, SafeFileName.Length - 4);
            }
            this.UnArchivedCfgFileName += ".cfg";
            // For an archive these three calls must keep this order, since each one reads fields
            // that the one before it sets.
            if (SafeFileName.Contains(".zhfm") || SafeFileName.Contains(".zhm"))
            {
                ZipUnpacking(FilePath, true);
                ReadHfmFile();
                checkHashFile();
            }
            else
            {
                // Non-archive input is used in place, with no unpacking or hash check, so
                // IsHashesEqual keeps its previous value. The config name drops the last four
                // characters, e.g. "fw.hex" gives "fw" and then "fw.cfg".
                this.UnArchivedPath = FilePath;
                this.UnArchivedFileName = SafeFileName;
                this.UnArchivedCfgFileName = SafeFileName.Substring(0, SafeFileName.Length - 4);
                this.UnArchivedCfgFileName += ".cfg";
                this.CorrectPath = FilePath;
            }
            return CorrectPath;
        }

        public bool IsFwEqual(string FilePath)
        {
            return IsHashesEqual;
        }

        /// <summary>
        /// Unpacks the archive and returns the Version attribute from its Version.xml. This path
        /// does not set UnArchivedFileName, so the extraction folder is named from whatever value
        /// an earlier call left there.
        /// </summary>
        public string FWVersion(string FilePath)
        {
            this.SafeFileName = Path.GetFileName(FilePath);
            ZipUnpacking(FilePath);
            ReadHfmFile();
            return Version;
        }

        public void checkHashFile()
        {
            // Takes the first .hex file that GetFiles returns in the extracted folder. If there is
            // none, indexing [0] throws IndexOutOfRangeException.
            string[] FileEntries = System.IO.Directory.GetFiles(UnArchivedPath, "*.hex", SearchOption.TopDirectoryOnly);
            CorrectPath = FileEntries[0];
            FileStream FileSource = File.OpenRead(CorrectPath);
            byte[] byteFileSource = SHA512.Create().ComputeHash(FileSource);
            // BitConverter gives uppercase byte pairs joined by dashes, e.g. "0A-FF". Removing the
            // dashes here and upper-casing the XML hash lets a plain string comparison match a
            // hash written in either case.
            ConvertedHash = BitConverter.ToString(byteFileSource);
            ConvertedHash = ConvertedHash.Replace("-", "");
            this.ReadHashFromXmlFile = this.ReadHashFromXmlFile.ToUpper();
            FileSource.Close();
            this.IsHashesEqual = (this.ConvertedHash == this.ReadHashFromXmlFile);
        }

        /// <summary>
        /// Copies the archive into TempDir and extracts it into a subfolder named after
        /// UnArchivedFileName. Each call appends ".xml" to UnArchivedFileName, so that field
        /// changes with every unpack. Access-denied errors are shown in a message box over the main
        /// window and then rethrown; other exceptions pass up unchanged.
        /// </summary>
        public void ZipUnpacking(string FileName, bool useSrcDirectory)
        {
            try
            {
                string workPath = FileName.Substring(0, FileName.Length - this.SafeFileName.Length);
                CheckValrolorTempDir();

                // An existing copy is deleted first because File.Copy without the overwrite flag
                // throws when the target exists.
                if (File.Exists(TempDir + SafeFileName))
                {
                    File.Delete(TempDir + SafeFileName);
                }

                File.Copy(FileName, TempDir + SafeFileName);

                using (ZipFile zip = ZipFile.Read(TempDir + SafeFileName))
                {
                    // Files left in the target folder from a previous run are replaced without
                    // prompting.
                    zip.ExtractAll(TempDir + this.UnArchivedFileName + @"\", ExtractExistingFileAction.OverwriteSilently);
                }
                UnArchivedPath = TempDir + this.UnArchivedFileName + @"\";

                this.UnArchivedFileName += ".xml";
            }

            catch (UnauthorizedAccessException UAEx)
            {
               Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UAEx.Message);
               throw;
            }
        }

        public void ZipUnpacking(string FileName)
        {
            ZipUnpacking(FileName,false);      
        }

        /// <summary>
        /// Does the same unpacking with an explicit archive name. It copies with overwrite instead
        /// of deleting first, and it does not create TempDir, so those folders must already exist.
        /// </summary>
        public void ZipUnpacking(string FileName, string SafeFileName)
        {
            try
            {
                string workPath = FileName.Substring(0, FileName.Length - SafeFileName.Length);

                File.Copy(FileName, TempDir + SafeFileName, true);
                using (ZipFile zip = ZipFile.Read(TempDir + SafeFileName))
                {
                    zip.ExtractAll(TempDir + this.UnArchivedFileName + @"\", ExtractExistingFileAction.OverwriteSilently);
                }

                UnArchivedPath = TempDir + this.UnArchivedFileName + @"\";
                
                this.UnArchivedFileName += ".xml";  
            }

            catch (UnauthorizedAccessException UAEx)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UAEx.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads Version.xml from the extracted folder. If there are several FileInfo nodes, the
        /// last one's Hash and Version win. If Version.xml is absent, indexing [0] throws.
        /// </summary>
        public void ReadHfmFile()
        {
            string StrHashes = string.Empty;
            string[] FileEntries = System.IO.Directory.GetFiles(this.UnArchivedPath, "Version.xml", SearchOption.TopDirectoryOnly);
            XmlDocument xDoc = new XmlDocument(); xDoc.Load(FileEntries[0]);

            foreach (XmlElement e in xDoc.SelectNodes("//FileInfo"))
            {
                //reads Version.xml file; takes the hash and version values of the FileInfo node
                StrHashes = e.GetAttribute("Hash");
                this.Version = e.GetAttribute("Version");
            }
            this.ReadHashFromXmlFile = StrHashes;
        }

        /// <summary>
        /// Strips spaces, line breaks, tabs and the 0x02/0x03 control characters, then turns each
        /// pair of hex digits into one byte. For example, "0A FF" becomes "0AFF" and then the bytes
        /// 0x0A and 0xFF.
        /// </summary>
        private byte[] HexStringToByteArray(string s)
        {
            s = s.Replace(" ", "");
            s = s.Replace("\n", "");
            s = s.Replace("\t", "");
            s = s.Replace("\r", "");
            s = s.Replace("\x02", "");
            s = s.Replace("\x03", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        /// <summary>
        /// Creates each nested folder of TempDir in turn so that the File.Copy into TempDir has a
        /// target.
        /// </summary>
        private void CheckValrolorTempDir()
        {
            if (!Directory.Exists(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + @"\Dx2020\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\");
            }
            if (!Directory.Exists(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + @"\Dx2020\BootLoaderEtherCAT\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\BootLoaderEtherCAT\");
            }
            if (!Directory.Exists(System.Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.User) + @"\Dx2020\BootLoaderEtherCAT\Version\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\BootLoaderEtherCAT\Version\");
            }
        }
    }
}
