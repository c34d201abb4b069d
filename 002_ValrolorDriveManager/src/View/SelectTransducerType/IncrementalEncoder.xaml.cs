/*
 * Settings control for incremental encoder sensors. Its constructor only loads the markup, which
 * declares no child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;


using System.Windows.Controls;
using System.Windows;

namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for IncrementalEncoder.xaml
    /// </summary>
    public partial class IncrementalEncoder : UserControl
    {
       

        public IncrementalEncoder()
        {
            InitializeComponent();
        }
    }
}
