namespace Valrolor.DriveManager.Model
{
    // One row of the motor database screen: a localized name, the motor's raw value and its description.
    class Parameter
    {
        private string name = null;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private object value = null;
        public object Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        private string description = null;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
