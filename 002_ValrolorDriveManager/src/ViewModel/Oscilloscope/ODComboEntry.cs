/*
 * Wraps an object-dictionary entry so a combo box shows the entry's ID as the item text.
 */
using Valrolor.IO.CANopen;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    public class ODComboEntry
    {
        public string displayText;

        public ODEntry entry;

        public ODComboEntry(ODEntry entry)
        {
            this.entry = entry;
            // With a null entry, displayText stays null, so ToString returns null.
            if (entry != null)
            {
                this.displayText = this.entry.ID;
            }
        }

        public override string ToString()
        {
            return displayText;
        }
    }

}
