/*
 * Settings control whose class name has one n while its file names have two. The x:Class in the
 * markup must match this class name when renaming.
 */
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Annotations;


using System.Windows.Controls;
using System.Windows;


namespace Valrolor.DriveManager.View.SelectTransducerType
{
    /// <summary>
    /// Interaction logic for EncoderStegmann.xaml
    /// </summary>
    public partial class EncoderStegman : UserControl
    {
        public EncoderStegman()
        {
            InitializeComponent();
        }
    }
}
