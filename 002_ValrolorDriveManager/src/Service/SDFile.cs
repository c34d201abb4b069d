/*
 * Carries one stored file's entry index, name and byte count; FS2020.GetFileList builds one for
 * each entry whose allocation size is nonzero.
 */
namespace Valrolor.DriveManager.Service
{
    public class SDFile
    {
        private int fileID;
        private string fileName;
        private uint fileSize;

        /// <summary>
        /// GetFileList sets this from 0 to 19, the slot in FS2020's name and size tables.
        /// </summary>
        public int FileID
        {
            get { return fileID; }
            set { fileID = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public uint FileSize
        {
            get { return fileSize; }
            set { fileSize= value; }
        }
    }
}
