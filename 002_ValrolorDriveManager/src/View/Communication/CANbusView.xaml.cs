namespace Valrolor.DriveManager.View.Communication
{
    using System.Windows.Controls;

    /// <summary>
    /// CAN命令界面
    /// </summary>
    public partial class CANbusView : UserControl
    {
        /// <summary>
        /// init object CANbusView 
        /// </summary>
        public CANbusView()
        {
            InitializeComponent();
        }
    }
}
