/*
 * Code-behind for two WPF user controls whose layout is defined in XAML; each constructor loads
 * that markup, and each control has a combo-box selection handler with an empty body.
 */
using System.Windows.Controls;


namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for ApplicationParametersDS402View.xaml
    /// </summary>
    public partial class ApplicationParametersDS402View : UserControl
    {
        #region Constructors
        public ApplicationParametersDS402View()
        {
            // InitializeComponent builds the control's content from its XAML, so it must run
            // before any named element is used.
            InitializeComponent();
        }
        #endregion

        #region Methods

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion
    }

    /// <summary>
    /// Interaction logic for ApplicationParametersPumpView.xaml
    /// </summary>
    public partial class ApplicationParametersPumpView : UserControl
    {
        #region Constructors
        public ApplicationParametersPumpView()
        {
            // Loads the pump view's XAML content, as the other constructor does.
            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs on a combo-box selection change and takes no action.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion
    }
}
