/*
 * Settings control for resolver sensors. Its constructor only loads the markup, which declares no
 * child elements yet.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;


using System.Windows.Controls;
using System.Windows;

namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for Resolver.xaml
    /// </summary>
    public partial class Resolver : UserControl
    {

        public Resolver()
        {
            InitializeComponent();
        }
    }
}
