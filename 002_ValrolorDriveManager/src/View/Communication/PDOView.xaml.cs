namespace Valrolor.DriveManager.View.Communication
{
    using System.Windows;

    /// <summary>
    /// PDO configuration window
    /// </summary>
    public partial class PDOView : Window
    {
        /// <summary>
        /// init object PDOView
        /// </summary>
        public PDOView()
        {
            this.InitializeComponent();
         
        }

        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
