using Valrolor.DriveManager.Resources;
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.Service
{
    public class FS2020
    {
        private SDCard sd;

        public const int FS2020_SECTOR_LEN = 512;
        public const int FS2020_BOOT_SECTOR = 0;
        public const int FS2020_FILENAME_SECTOR = 1;
        public const int FS2020_ENTRY_START_SECTOR = 2;
        public const int FS2020_ENTRY_NUMBER = 20;
        public const int FS2020_ALLOCTABLE_OFFSET = 32;
        public const int FS2020_MAX_FILENAME_LEN = 24;
        public const int FS2020_EXTENDED_ENTRY_NUM = 19;
        public const int FS2020_STANDARD_ENTRY_SIZE = 10000; //5.12MB for each standard size entry (20 entries) 
        public const int FS2020_EXTENDED_ENTRY_SIZE = 1000000; //512MB for the extended entry (last entry only) 

        public const string FS2020_IDCODE = "FS2020 - version beta-0.1"; //string of identification for this file system. SD card must be formatted with this string in order be recognized by drive manager 

        //definition of parameters for each file register
        private uint[] fileAllocationSize = new uint[FS2020_ENTRY_NUMBER];
        private string[] fileNames = new string[FS2020_ENTRY_NUMBER];

        //constructor, just initializes arrays
        public FS2020(SDCard card)
        {
            for (int i = 0; i < FS2020_ENTRY_NUMBER; i++)
            {
                fileAllocationSize[i] = 0;
            }
            sd = card;
        }

        public static byte[] Str2ByteArray(string str)
        {
            //static method to convert a string ti a byte array
            return new UTF8Encoding().GetBytes(str);
        }

        public static string ByteArray2Str(byte[] array)
        {
            //static method to convert a byte array into a sting
            //the size of the byte array cannot be smaller then the size of the byte array, padding (with zeros) occurs naturally with this method
            int size = 0;
            for (int i = 0; i < array.Length && array[i] != 0; i++)
                size++;
            string output = new UTF8Encoding().GetString(array);
            if (size < array.Length)
                output = output.Remove(new UTF8Encoding().GetCharCount(array, 0, size)); //removes most of the \0 obtained by padding
            return output;
        }

        public bool Format()
        {
            //formats the card with the FS2020_format, if the card has been already formatted this method destroys all the data contained in the card
           
            byte[] boot = new byte[FS2020_SECTOR_LEN];
            byte[] id = Str2ByteArray(FS2020_IDCODE);
            //magic string
            Array.Copy(id, 0, boot, 0, id.Length);
            for (int i = id.Length; i < FS2020_SECTOR_LEN; i++)
                boot[i] = 0;

            return sd.WriteSector(FS2020_BOOT_SECTOR, boot);
           
        }

        public bool Mount()
        {
            //reads all the registers from the file system and populates the local copy.
            
            //First we retrieve the boot sector, see Format() for a detailed description of the data format
            byte[] boot = sd.ReadSector(FS2020_BOOT_SECTOR);
            if (ByteArray2Str(boot) != FS2020_IDCODE)
            {
                return false; //invalid SD card, standard format not recognized
            }
            for (int i = 0; i < FS2020_ENTRY_NUMBER; i++)
                fileAllocationSize[i] = BitConverter.ToUInt32(boot, FS2020_ALLOCTABLE_OFFSET + i * 4);

  
            //this payload contains the file names
            byte[] fs2020_filenames_sector = sd.ReadSector(FS2020_FILENAME_SECTOR);
            for (int i = 0; i < FS2020_ENTRY_NUMBER; i++)
            {
                byte[] name = new byte[FS2020_MAX_FILENAME_LEN];

                Array.Copy(fs2020_filenames_sector, i * FS2020_MAX_FILENAME_LEN, name, 0, FS2020_MAX_FILENAME_LEN);
                fileNames[i] = ByteArray2Str(name);
            }
            return true;
        }

        public void UnMount()
        {
        }


        public bool UpdateAllocTable()
        {
            byte[] boot;

            boot = sd.ReadSector(FS2020_BOOT_SECTOR);

            for (int i = 0; i < FS2020_ENTRY_NUMBER; i++)
            {
                byte[] temparray = BitConverter.GetBytes(fileAllocationSize[i]);
                Array.Copy(temparray, 0, boot, FS2020_ALLOCTABLE_OFFSET + i * 4, temparray.Length);
            }
            return sd.WriteSector(FS2020_BOOT_SECTOR, boot);

        }

        public bool UpdateFileNames()
        {
            //write all the 24byte long file names (one for entry) in the file name sector of the file system
            byte[] fs2020_filenames_sector = sd.ReadSector(FS2020_FILENAME_SECTOR);

            for (int i = 0; i < FS2020_ENTRY_NUMBER; i++)
            {
                byte[] name = new byte[FS2020_MAX_FILENAME_LEN];

                byte[] tempname = Str2ByteArray(fileNames[i]);

                if (tempname.Length > FS2020_MAX_FILENAME_LEN)
                {
                    MessageBox.Show(Application.Current.MainWindow,
                                    UIStrings.dlgInvalidLenghtName, 
                                    UIStrings.DlgError, 
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Hand
                               );
                    return false;
                }

                Array.Copy(tempname, name, tempname.Length);
                for (int j = tempname.Length; j < FS2020_MAX_FILENAME_LEN; j++) name[j] = 0;
                Array.Copy(name, 0, fs2020_filenames_sector, i * FS2020_MAX_FILENAME_LEN, FS2020_MAX_FILENAME_LEN);
            }
            return sd.WriteSector(FS2020_FILENAME_SECTOR, fs2020_filenames_sector);
        }

        public FileStream ReadStandardFile(int fileID, string fileName)
        {
            int offset = 0; //local offset used for reading from the file system and composing the stream
            FileStream stream_file = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite); //Creates the local file stream
            BinaryWriter writer = new BinaryWriter(stream_file); //Allows for bullk writes

            //initializes local variables with data from the register
            uint totFileBytes = fileAllocationSize[fileID];
            uint entry_size = FS2020_STANDARD_ENTRY_SIZE;

            if (fileID == FS2020_EXTENDED_ENTRY_NUM)//recognize extended entries and sets the right size
            {
                entry_size = FS2020_EXTENDED_ENTRY_SIZE;
            }

            if (totFileBytes > (entry_size * FS2020_SECTOR_LEN))
            {
                MessageBox.Show(UIStrings.dlgInvalidFileSize, 
                                UIStrings.DlgError, 
                                MessageBoxButton.OK, 
                                MessageBoxImage.Hand);
            }
         
            while (totFileBytes > 0)
            {
                byte[] temparray = sd.ReadSector(FS2020_ENTRY_START_SECTOR + fileID * FS2020_STANDARD_ENTRY_SIZE + offset); //read 512 bytes from file system

                if (totFileBytes >= FS2020_SECTOR_LEN) //extends to the entire 512 bytes of the sector
                {
                    writer.Write(temparray);
                    totFileBytes = totFileBytes - FS2020_SECTOR_LEN;
                    offset++;
                }
                else //calculates how much data should be read from the file system
                {
                    writer.Write(temparray, 0, (int)totFileBytes);
                    totFileBytes = 0;
                }
            }

            //Saving clean-up
            writer.Close();
            

            //now everything is done I should have a file from file system id, newly written file is also returned to the caler but not used
            return stream_file;
        }

        public bool WriteStandardFile(int fileID, FileStream fs, string fileName)
        {
            //Writes a local file into the specified sector of the SD card
            bool result = true;

            BinaryReader reader = new BinaryReader(fs); //uses a local binaryreader to read data
            uint totalbytes = 0; //counts the number of bytes written and is later used to calculate the file size

            uint entry_size = FS2020_STANDARD_ENTRY_SIZE;
            if (fileID == FS2020_EXTENDED_ENTRY_NUM)
            {
                entry_size = FS2020_EXTENDED_ENTRY_SIZE;
            }

            if (reader.BaseStream.Length > (entry_size * FS2020_SECTOR_LEN))
            {
                MessageBox.Show(Application.Current.MainWindow, UIStrings.dlgInvalidFileSize, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

                while (reader.BaseStream.Position < reader.BaseStream.Length & result)
            {
                byte[] temparray = new byte[FS2020_SECTOR_LEN];
                for (int i = 0; i < FS2020_SECTOR_LEN; i++)
                    temparray[i] = 0;
                int tobwritten = (int)Math.Min(FS2020_SECTOR_LEN, reader.BaseStream.Length - reader.BaseStream.Position);

                int bwritten = reader.BaseStream.Read(temparray, 0, tobwritten);
                if (bwritten != tobwritten)
                {
                    MessageBox.Show(UIStrings.dlgErrorReadingFileStream, 
                                    UIStrings.DlgError, 
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Hand
                               );
                }
                result=   sd.WriteSector(FS2020_ENTRY_START_SECTOR + fileID * FS2020_STANDARD_ENTRY_SIZE + (int)totalbytes / FS2020_SECTOR_LEN, temparray);                      
                totalbytes += (uint)bwritten;
            }

            //Clean-up of resources
            reader.Close();

            fileAllocationSize[fileID] = totalbytes;
            fileNames[fileID] = fileName;

            if (result == true)
            {
                result = UpdateAllocTable();
            }

            if (result == true)
            {
                result =UpdateFileNames();
            }
            return result;
        }

        public bool WriteStandardFile(int fileID, FileStream fs)
        {
            //overload for WriteStandardFile() method without a file name, only included for the sake of the comfort of the programmers
            int foldeOffset = fs.Name.LastIndexOf("\\");
            string filename = fs.Name.Substring(foldeOffset + 1);

            return WriteStandardFile(fileID, fs, fs.Name.Substring(foldeOffset + 1));
        }

        public bool WriteStandardFile(FileStream fs)
        {
            //overload for WriteStandardFile() method that automatically searches for a valid free entry on the file system. Main method to be used from the user interface

            int foldeOffset = fs.Name.LastIndexOf("\\");
            string filename = fs.Name.Substring(foldeOffset + 1);

            //checks for duplicate names in the file system
            int i = 0;
            foreach (string name in fileNames)
            {
                if (name.Equals(filename) && (fileAllocationSize[i] != 0))

                {
                    MessageBox.Show(Application.Current.MainWindow, UIStrings.dlgNameFileIsAlreadyInUse, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Hand);

                    return false;

                }
                i++;
            }


            //Finds a free entry in the file system for saving the file
            int entry = -1;
            if (fs.Length > (FS2020_STANDARD_ENTRY_SIZE * FS2020_SECTOR_LEN))
            {
                //file system only supports one extended entry, the last one, right now. Change this code if more are required
                if (fileAllocationSize[FS2020_EXTENDED_ENTRY_NUM] == 0)
                    entry = FS2020_EXTENDED_ENTRY_NUM;
                else
                    entry = FS2020_ENTRY_NUMBER;
            }
            else
            {

                for (int j = 0; j < (FS2020_EXTENDED_ENTRY_NUM); j++)
                    if (fileAllocationSize[j] == 0)
                    {
                        entry = j;
                        break;
                    }
            }
            if (entry == FS2020_ENTRY_NUMBER || entry < 0) throw new Exception("No free entry found");

            return WriteStandardFile(entry, fs, filename);
        }


        public FileStream ReadStandardFile(string fileName)
        {
            //general purpose read method that automatically searches for a valid file in the file system and returns a file stream pointing to it. Main utility method to be used in the user interface

            //Search for a matching filename in the file register
            int j = 0;
            foreach (string name in fileNames)
            {
                if (name.Equals(fileName) && (fileAllocationSize[j] != 0))

                {
                    
                    return ReadStandardFile(j, "./" + fileName);
                }
                j++;
            }
            return null;
        }

        public void DeleteStandardFile(string fileName)
        {
            //general purpose method to delete a file in the file system based on its file name. Sets the size of the file as allocated into the allocation table to zero.
            int j = 0;
            foreach (string name in fileNames)
            {
                if (name.Equals(fileName) && (fileAllocationSize[j] != 0))

                {
                    DeleteStandardFile(j);
                    return;
                }
                j++;
            }
           
            return;
        }
        public void DeleteStandardFile(int fileId)
        {
            //method to rewrite the file allocation table and delete a single file in a specific entry of the file system

            fileAllocationSize[fileId] = 0;
            UpdateAllocTable();
        }

        public FileStream ReadStandardFile(string fileName, string localFileName)
        {
            //searches for a valid file in the file system and copies it to the given local file
            int j = 0;
            foreach (string name in fileNames)
            {
                if (name.Equals(fileName) && (fileAllocationSize[j] != 0))
                {
                    return ReadStandardFile(j, localFileName);
                }
                j++;
            }
            return null;
        }

        public List<SDFile> GetFileList()
        {
            //returns a list of all the files present in the file system registers. 

            List<SDFile> outlist = new List<SDFile>();
            for(int i=0; i<FS2020_ENTRY_NUMBER;i++)
            {
                if (fileAllocationSize[i] != 0)
                {
                    SDFile tempfile = new SDFile();

                    tempfile.FileID = i;
                    tempfile.FileName = fileNames[i];
                    tempfile.FileSize = fileAllocationSize[i];
                    outlist.Add(tempfile);
                }
            }
            return outlist;
        }
    }
}
