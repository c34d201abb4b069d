/*
 * Switches the choices offered by the three feedback interface combo boxes (X1, X2, X3) whenever
 * their enabled state changes. Each handler looks up an EnumDisplayer in this view's own
 * resources. An enabled combo gets its interface-specific list of display names, and a disabled
 * one gets the shared "transducerDisabled" list. Whatever the XAML bindings set, the ItemsSource
 * is therefore always the handler's choice after a toggle.
 */
namespace Valrolor.DriveManager.View
{
    using Valrolor.DriveManager.ViewModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class FeedbackView : UserControl
    {
        public FeedbackView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires on every change of IsEnabled, so the list is rebuilt on each toggle. It does not
        /// fire for the state the combo starts in.
        /// </summary>
        private void ComboX3_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ComboX3.IsEnabled == true)
            {
                // The X3 connector draws its enabled choices from the
                // "transducerInterfaceX3TypesForDM2020" resource. The cast throws if that resource
                // is not an EnumDisplayer, and a missing key gives null, which fails on the
                // DisplayNames access.
                EnumDisplayer enumDisplayer = (EnumDisplayer)this.Resources["transducerInterfaceX3TypesForDM2020"];
                ComboX3.ItemsSource = enumDisplayer.DisplayNames;
            }
            else
            {
                EnumDisplayer enumDisplayer = (EnumDisplayer)this.Resources["transducerDisabled"];
                ComboX3.ItemsSource = enumDisplayer.DisplayNames;

            }
        }

        /// <summary>
        /// Same pattern as X3, with "transducerInterfaceX2Types" as the enabled list.
        /// </summary>
        private void ComboX2_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ComboX2.IsEnabled == true)
            {
                EnumDisplayer enumDisplayer = (EnumDisplayer)this.Resources["transducerInterfaceX2Types"];
                ComboX2.ItemsSource = enumDisplayer.DisplayNames;
            }
            else
            {
                EnumDisplayer enumDisplayer = (EnumDisplayer)this.Resources["transducerDisabled"];
                ComboX2.ItemsSource = enumDisplayer.DisplayNames;

            }
        }

        /// <summary>
        /// Same pattern as X3, with "transducerInterfaceX1Types" as the enabled list.
        /// </summary>
        private void ComboX1_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ComboX1.IsEnabled == true)
            {
                EnumDisplayer enumDisplayer = (EnumDisplayer)this.Resources["transducerInterfaceX1Types"];
                ComboX1.ItemsSource = enumDisplayer.DisplayNames;
            }
            else
            {
                EnumDisplayer enumDisplayer = (EnumDisplayer)this.Resources["transducerDisabled"];
                ComboX1.ItemsSource = enumDisplayer.DisplayNames;

            }
        }

    }
}
