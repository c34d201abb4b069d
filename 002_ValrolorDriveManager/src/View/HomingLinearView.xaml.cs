/*
 * Code-behind that loads the XAML of HomingLinearView. All of the view's content and bindings come
 * from that markup.
 */
namespace Valrolor.DriveManager.View
{
    /// <summary>
    ///     Interaction logic for HomingLinearView.xaml
    /// </summary>
    public partial class HomingLinearView 
    {
        #region Constructors

        public HomingLinearView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
