/*
 * Settings control for the Biss sensor type. Its constructor only loads the markup, which declares
 * no child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;
using System.Windows;
using System.Windows.Controls;



namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for Biss.xaml
    /// </summary>
    public partial class Biss : UserControl
    {
        public Biss()
        {
            InitializeComponent();
        }
    }
}
