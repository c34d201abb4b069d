/*
 * Unpacks a firmware archive into a folder under the user's TEMP directory, reads the hash and
 * version from its Version.xml, and compares that hash with the SHA-512 of the archive's hex
 * image. HashZipManager runs the steps in the order they depend on. ZipUnpacking sets
 * UnArchivedPath, then ReadHfmFile fills ReadHashFromXmlFile and Version from that folder, then
 * checkHashFile uses both to set IsHashesEqual. The steps pass data only through instance fields,
 * so one instance holds the state of the last file handled.
 */
using BootLoaderCAN.Resources;
using System;
using System.Linq;
using System.IO;

using System.Security.Cryptography;
using System.Windows;
using System.Xml;
using Xceed.Wpf.Toolkit;
using Ionic.Zip;

namespace BootLoaderCAN.HexFile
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
        private bool IsHashesEqual = false;
        private string UnzippedFolder = string.Empty;
        /// <summary>
        /// User-level TEMP plus Dx2020\Gui\Version\, ending in a backslash because names are
        /// appended to it directly.
        /// </summary>
        private string TempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\";

        /// <summary>
        /// For an archive this returns the full path of its hex image; for any other file it
        /// returns the folder FilePath with a trailing backslash, so the result is a file in one
        /// case and a folder in the other.
        /// </summary>
        public string HashZipManager(string FilePath, string SafeFileName)
        {
            this.SafeFileName = SafeFileName;

            // Contains matches .zhm anywhere in the name, so fw.zhm.bak also takes this branch.
            if (SafeFileName.Contains(".zhm"))
            {
                // 002 gives the folder and the package name apart; 003 gives the package's full path.
                if (Directory.Exists(FilePath))
                    FilePath = Path.Combine(FilePath, SafeFileName);
                UnArchivedFileName = Path.GetFileNameWithoutExtension(SafeFileName);
                UnArchivedCfgFileName = Path.GetFileNameWithoutExtension(SafeFileName) + ".cfg";
                ZipUnpacking(FilePath, true);
                ReadHfmFile();
                checkHashFile();
            }
            else
            {
                UnArchivedPath = FilePath + @"\";
                UnArchivedFileName = SafeFileName;
                UnArchivedCfgFileName = Path.GetFileNameWithoutExtension(SafeFileName) + ".cfg";
                CorrectPath = FilePath + @"\";
            }

            return CorrectPath;
        }

        public bool IsFwEqual(string FilePath)
        {
            return IsHashesEqual;
        }


        /// <summary>
        /// Only unpacks; Version is whatever ReadHfmFile last stored, empty if it has not run.
        /// </summary>
        public string FWVersion(string FilePath)
        {
            ZipUnpacking(FilePath);
            return Version;
        }

        public void checkHashFile()
        {
            // Takes the first *.hex in the folder; with none, Files[0] throws
            // IndexOutOfRangeException.
            string[] Files = System.IO.Directory.GetFiles(UnArchivedPath, "*.hex", SearchOption.TopDirectoryOnly);
            CorrectPath = Files[0];
            
                using (FileStream Stream = File.OpenRead(CorrectPath))
                {
                    SHA512Managed sha512 = new SHA512Managed();
                    byte[] checkSum = sha512.ComputeHash(Stream);

                    // BitConverter gives uppercase pairs like 3F-A0; dropping the dashes leaves
                    // 128 characters for the 64-byte SHA-512, and upper-casing the stored hash
                    // makes the compare ignore its letter case.
                    ConvertedHash = BitConverter.ToString(checkSum);
                    ConvertedHash = ConvertedHash.Replace("-", "");
                    ReadHashFromXmlFile = ReadHashFromXmlFile.ToUpper();
                    Stream.Close();
                    if (ConvertedHash == ReadHashFromXmlFile)
                    {
                        IsHashesEqual = true;
                    }
                }
        }


        /// <summary>
        /// Extracts into TempDir\&lt;UnArchivedFileName&gt;\ and then appends .xml to
        /// UnArchivedFileName. Only UnauthorizedAccessException is caught and shown; other IO or
        /// zip errors reach the caller.
        /// </summary>
        public void ZipUnpacking(string FileName, bool useSrcDirectory)
        {
            try
            {
                CheckValrolorTempDir();

                // File.Copy without overwrite throws if the target exists, so the old copy is
                // deleted first.
                if (File.Exists(TempDir + SafeFileName))
                {
                    File.Delete(TempDir + SafeFileName);
                }

                File.Copy(FileName, TempDir + SafeFileName);
                using (ZipFile zip = ZipFile.Read(TempDir + SafeFileName))
                {
                    ExtractEntriesInto(zip, TempDir + UnArchivedFileName + "\\");

                    zip.Dispose();
                    UnArchivedPath = TempDir + UnArchivedFileName + "\\";
                    UnArchivedFileName += ".xml";
                }
            }
            catch (UnauthorizedAccessException e)
            {
                ShowError(e.Message);
            }
        }

        /// <summary>
        /// The message box of ZipUnpacking's catch, apart so that ZipUnpacking itself names no WPF type.
        /// </summary>
        private static void ShowError(string message)
        {
            Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, message);
        }

        public void ZipUnpacking(string FileName)
        {
            ZipUnpacking(FileName, false);
        }
        /// <summary>
        /// Overwrites the copy in one call but does not create TempDir, so that folder must already
        /// exist; the parameter hides the field of the same name.
        /// </summary>
        public void ZipUnpacking(string FileName, string SafeFileName)
        {
            try
            {
                File.Copy(FileName, TempDir + SafeFileName, true);
                using (ZipFile zip = ZipFile.Read(TempDir + SafeFileName))
                {
                    ExtractEntriesInto(zip, TempDir + UnArchivedFileName + "\\");

                    zip.Dispose();
                    UnArchivedPath = TempDir + UnArchivedFileName + "\\";
                    UnArchivedFileName += ".xml";
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(System.Windows.Application.Current.MainWindow, e.Message);
            }
        }
        /// <summary>
        /// With several FileInfo elements the last one wins; a missing attribute yields an empty
        /// string, which never equals the 128-character computed hash.
        /// </summary>
        public void ReadHfmFile()
        {
            string Hash = string.Empty;

            string[] Files = System.IO.Directory.GetFiles(UnArchivedPath, "Version.xml", SearchOption.TopDirectoryOnly);
            System.Xml.XmlDocument MyDocument = new XmlDocument();
            MyDocument.Load(Files[0]);

            foreach (XmlElement Element in MyDocument.SelectNodes("//FileInfo"))
            {
                Hash = Element.GetAttribute("Hash");
                Version = Element.GetAttribute("Version");
            }
            ReadHashFromXmlFile = Hash;
        }

        /// <summary>
        /// Extracts an entry only if its resolved path stays inside targetDir; others are skipped
        /// silently. With base C:\T\fw\, the entry ..\fw2\a.hex resolves to C:\T\fw2\a.hex, which
        /// the bare prefix C:\T\fw would also match, hence the added separator.
        /// </summary>
        private static void ExtractEntriesInto(ZipFile zip, string targetDir)
        {
            string baseFull = Path.GetFullPath(targetDir);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            foreach (ZipEntry entry in zip)
            {
                string destination = Path.GetFullPath(Path.Combine(baseFull, entry.FileName));
                if (!destination.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                entry.Extract(targetDir, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Strips spaces, line breaks, tabs, 0x02 and 0x03, then reads two hex digits per byte,
        /// e.g. "0A 1F" gives {0x0A, 0x1F}. An odd leftover length makes Substring throw.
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

        private void CheckValrolorTempDir()
        {
            if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\");
            }
            if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\");
            }
            if (!Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\"))
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + @"\Dx2020\Gui\Version\");
            }
        }
    }
}
