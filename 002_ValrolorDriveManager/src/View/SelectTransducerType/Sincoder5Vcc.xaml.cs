/*
 * Settings control for the Sincoder5Vcc sensor type. Its constructor only loads the markup, which
 * declares no child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for Sincoder5Vcc.xaml
    /// </summary>
    public partial class Sincoder5Vcc : UserControl
    {
        

        public Sincoder5Vcc()
        {
            InitializeComponent();
        }
    }
}
