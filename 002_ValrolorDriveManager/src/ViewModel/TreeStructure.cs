/*
 * Plain data holders for a tree node, with no validation or change notification: TreeStructure
 * carries a node name, two axis items that each hold a header string, and an IsDA flag.
 */
namespace Valrolor.DriveManager.ViewModel
{
    public class TreeItemStructure
    {  
        private string header;
        public string Header
        {
            get { return header; }
            set { header = value; }
        }
    }

    public class TreeStructure
    {
        private string nodeName;
        private TreeItemStructure firstAxis;
        /// <summary>
        /// Nothing here fills it, so it stays null unless a caller assigns it.
        /// </summary>
        private TreeItemStructure secondAxis;
        private bool isDA;

        public string NodeName
        {
            get { return nodeName; }
            set { nodeName = value; }
        }

        public TreeItemStructure FirstAxis
        {
            get { return firstAxis; }
            set { firstAxis = value; }
        }

        public TreeItemStructure SecondAxis
        {
            get { return secondAxis; }
            set { secondAxis =  value; }
        }

        /// <summary>
        /// Stored exactly as given; nothing in this class ties it to SecondAxis.
        /// </summary>
        public bool IsDA
        {
            get { return isDA; }
            set { isDA = value; }
        }
    }
}
