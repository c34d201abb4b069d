/*
 * Settings control for the Sincoder8Vcc sensor type. Its constructor only loads the markup, which
 * declares no child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for Sincoder8Vcc.xaml
    /// </summary>
    public partial class Sincoder8Vcc : UserControl
    {
        

        public Sincoder8Vcc()
        {
            InitializeComponent();
        }
    }
}
