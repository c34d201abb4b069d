/*
 * Settings control for the Endat22 sensor type. Its constructor only loads the markup, which
 * declares no child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for Endat22.xaml
    /// </summary>
    public partial class Endat22 : UserControl
    {
        public Endat22()
        {
            InitializeComponent();
        }
    }
}
