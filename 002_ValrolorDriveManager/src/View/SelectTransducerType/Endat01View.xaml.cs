/*
 * Settings control for the Endat01 sensor type. Its constructor only loads the markup, which
 * declares no child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using System.Windows;
using System.Windows.Controls;

namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for Endat01View.xaml
    /// </summary>
    public partial class Endat01View : UserControl
    {
      

        public Endat01View()
        {
            InitializeComponent();
        }
    }
}
