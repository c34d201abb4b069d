/*
 * Code-behind for a feedback control that swaps the item list of the ComboX3 combo box whenever
 * its enabled state changes. Both lists are display names taken from EnumDisplayer objects stored
 * in the control's own resources.
 */
namespace Valrolor.DriveManager.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SingleFeedbackView.xaml
    /// </summary>
    public partial class SingleFeedbackView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleFeedbackView"/> class.
        /// </summary>
        public SingleFeedbackView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Each change replaces ItemsSource outright: the enabled state shows
        /// transducerInterfaceX3TypesForDS2020, and the disabled state shows transducerDisabledDS.
        /// </summary>
        private void ComboX3_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ComboX3.IsEnabled)
            {
                var transducerInterfaceTypesForDS2020 = (Valrolor.DriveManager.ViewModel.EnumDisplayer)this.Resources["transducerInterfaceX3TypesForDS2020"];
                this.ComboX3.ItemsSource = transducerInterfaceTypesForDS2020.DisplayNames;
            }
            else
            {
                var transducerDisabledDS = (Valrolor.DriveManager.ViewModel.EnumDisplayer)this.Resources["transducerDisabledDS"];
                this.ComboX3.ItemsSource = transducerDisabledDS.DisplayNames;
            }
        }
    }
}
