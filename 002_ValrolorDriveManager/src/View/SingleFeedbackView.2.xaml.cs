/*
 * Loads the view's XAML, then refills ComboX3's choices each time the combo box is enabled or
 * disabled, taking display names from one of two EnumDisplayer resources.
 */
using System.Windows.Controls;
using Valrolor.DriveManager.ViewModel;

namespace Valrolor.DriveManager.View
{
    /// <summary>
    /// Interaction logic for SingleFeedbackView.xaml
    /// </summary>
    public partial class SingleFeedbackView
    {
        public SingleFeedbackView()
        {
            InitializeComponent();
        }

        private void ComboX3_IsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (ComboX3.IsEnabled)
            {
                EnumDisplayer eDC;
                // Indexes only this view's own Resources, not parent or application resources, so
                // the key must be declared on the view itself.
                eDC = (EnumDisplayer)this.Resources["transducerInterfaceX3TypesForDS2020"];

                ComboX3.ItemsSource = eDC.DisplayNames;
            }
            else
            {
                EnumDisplayer eDC = (EnumDisplayer)this.Resources["transducerDisabledDS"];
                ComboX3.ItemsSource = eDC.DisplayNames;
            }
        }
    }
}
