namespace Valrolor.IO.Resources
{
    /// <summary>
    /// Texts of the communication library shown to the user
    /// </summary>
    public class MResources
    {
        public string GetBootUpNode
        {
            get { return "Node"; }
        }

        public string GetBootUpMessage
        {
            get { return "is booting"; }
        }
    }
}
