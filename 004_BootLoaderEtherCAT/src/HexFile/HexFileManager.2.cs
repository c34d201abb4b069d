using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using System.Windows;
using Ionic.Zip;
using Xceed.Wpf.Toolkit;


namespace BootLoaderEtherCAT.HexFile
{
    public class HexFileManager
    {
        private string SafeFileName = String.Empty;
        public string UnArchivedPath = String.Empty;
        public string UnArchivedFileName = String.Empty;
        public string UnArchivedCfgFileName = String.Empty;
        private bool IsHashesEqual;

        private string ReadHashFromXmlFile = String.Empty;
        private string ConvertedHash = String.Empty;
        private string CorrectPath = String.Empty;
        private string Version = String.Empty;
        private string UnzippedFolder = String.Empty;
        private string TempDir = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\";

        /// <summary>
        /// This method checks if the selected file is sigend or not
        /// </summary>
        /// <param name="FilePath">Takes the path as string parameter</param>
        /// <param name="SafeFileName">Takes the safe filename as string parameter</param>
        /// <returns>Returns a filepath as string</returns>
        public string HashZipManager(string FilePath,string SafeFileName)
        {
            this.SafeFileName = SafeFileName;
   
            if (SafeFileName.Contains(".zhfm"))
            {
                UnArchivedFileName = SafeFileName.Substring(0, SafeFileName.Length - 5);
                UnArchivedCfgFileName = UnArchivedFileName.Substring(0, SafeFileName.Length - 5);
            }

            if (SafeFileName.Contains(".zhm"))
            {
                UnArchivedFileName = SafeFileName.Substring(0, SafeFileName.Length - 4);
                UnArchivedCfgFileName = UnArchivedFileName.Substring(0, SafeFileName.Length - 4);
            }

            UnArchivedCfgFileName += ".cfg";

            if (SafeFileName.Contains(".zhfm") || SafeFileName.Contains(".zhm"))
            {
                ZipUnpacking(FilePath, true);
                ReadHfmFile();
                checkHashFile();
                
            }
            else
            {
                UnArchivedPath = FilePath;
                UnArchivedFileName = SafeFileName;
                UnArchivedCfgFileName = SafeFileName.Substring(0,SafeFileName.Length - 4);
                UnArchivedCfgFileName += ".cfg";
                CorrectPath = FilePath;
            }
             
            return CorrectPath;
        }

        /// <summary>
        /// Check equality of hash
        /// </summary>
        /// <param name="FilePath">Takes the file path as string</param>
        /// <returns>Returns true / false</returns>
        public bool IsFwEqual(string FilePath)
        {
            return IsHashesEqual;
        }

        /// <summary>
        /// returns the firmware version
        /// </summary>
        /// <param name="FilePath">Takes the path as a string parameter</param>
        /// <returns>Returns the firmware version as string</returns>
        public string FWVersion(string FilePath)
        {
            ZipUnpacking(FilePath);
            ReadHfmFile();
            return Version;
        }

        /// <summary>
        /// Checks the hex file against the hash in its own package: finds damage, not who made it
        /// </summary>
        public void checkHashFile()
        {
            IsHashesEqual = false;
            string[] filePaths = Directory.GetFiles(UnArchivedPath, "*.hex", SearchOption.TopDirectoryOnly);
            CorrectPath = filePaths[0];

            FileStream Fs = File.OpenRead(CorrectPath);
            byte[] Hash = SHA512.Create().ComputeHash(Fs);

            ConvertedHash = BitConverter.ToString(Hash);
            ConvertedHash = ConvertedHash.Replace("-", "");
            ReadHashFromXmlFile = ReadHashFromXmlFile.ToUpper();

            Fs.Close();

            if(ConvertedHash == ReadHashFromXmlFile)
            {
                IsHashesEqual = true;
            }
            
        }
        /// <summary>
        /// Unzipping method for Zip Unzip Classes
        /// </summary>
        /// <param name="FileName">Takes the filename as string parameter</param>
        /// <param name="useSrcDirectory">Takes the source directory as boolean parameter</param>
        public void ZipUnpacking(string FileName, Boolean useSrcDirectory)
        {
            try
            {                
                string tempDir = FileName.Substring(0, FileName.Length - SafeFileName.Length);

                CheckValrolorTempDir();

                if (File.Exists(TempDir + SafeFileName))
                {
                    File.Delete(TempDir + SafeFileName);
                }

                File.Copy(FileName, TempDir + SafeFileName);

                using (ZipFile Zf = ZipFile.Read(TempDir + SafeFileName))
                {
                    Zf.ExtractAll(TempDir + UnArchivedFileName + "\\", ExtractExistingFileAction.OverwriteSilently);
                }

                UnArchivedPath = TempDir + UnArchivedFileName + "\\";
                UnArchivedFileName += ".xml";
            }
            catch (UnauthorizedAccessException UAEx)
            {
                
                Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UAEx.Message);
                throw;
            }
        }
        /// <summary>
        /// Unzipping method for Zip Unzip Classes
        /// </summary>
        /// <param name="FileName">Takes the filename as string parameter</param>
        public void ZipUnpacking(string FileName)
        {
            ZipUnpacking(FileName, false);
        }
        /// <summary>
        /// Unpacks a zip file with using SafeFileName
        /// </summary>
        /// <param name="FileName">Takes the filename as parameter</param>
        /// <param name="SafeFileName">Takes the SafeFileName as parameter</param>
        public void ZipUnpacking(string FileName, string SafeFileName)
        {
            try
            {
                string tempDir = FileName.Substring(0, FileName.Length - SafeFileName.Length);

   

                File.Copy(FileName, TempDir + SafeFileName, true);

                ZipFile Zf = ZipFile.Read(TempDir + SafeFileName);
                Zf.ExtractAll(TempDir + UnArchivedFileName + "\\", ExtractExistingFileAction.OverwriteSilently);
                Zf.Dispose();
                
                UnArchivedPath = TempDir + UnArchivedFileName + "\\";
                UnArchivedFileName += ".xml";
            }
            catch (UnauthorizedAccessException UAEx)
            {

               Xceed.Wpf.Toolkit.MessageBox.Show(Application.Current.MainWindow, UAEx.Message);
            }
        }
        /// <summary>
        /// Reads the Hash and date of the Version File
        /// </summary>
        public void ReadHfmFile()
        {
            string Hash = String.Empty;
            string[] filePaths = Directory.GetFiles(UnArchivedPath, "Version.xml", SearchOption.TopDirectoryOnly);

            XmlDocument doc = new XmlDocument();
            doc.Load(filePaths[0]);
            foreach(XmlElement node in doc.SelectNodes("//FileInfo"))
            {
                Hash = node.GetAttribute("Hash");
                Version = node.GetAttribute("Version");
            }
            ReadHashFromXmlFile = Hash;
        }

        /// <summary>
        /// A function for converting a hex string to a byte array.
        /// </summary>
        /// <remarks>
        /// See https://stackoverflow.com/questions/321370/how-can-i-convert-a-hex-string-to-a-byte-array.
        /// </remarks>
        /// <param name="s">A string to convert as a hex value.</param>
        /// <returns>Returns a byte array for our hex string.</returns>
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
            if(Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\") == false)
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\");
            }
            if (Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\") == false)
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\");
            }
            if (Directory.Exists(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\") == false)
            {
                Directory.CreateDirectory(Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "\\Dx2020\\BootLoaderEtherCAT\\Version\\");
            }
        }
    }
}
