/*
 * Builds WPF control templates for round chart point markers by filling a XAML text template with
 * a size and colours and then parsing it at run time. CreateEllipse composes the markup, and
 * LoadControl turns that text into a live object. Neither method keeps any state between calls.
 */
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using Abt.Controls.SciChart.Model.DataSeries;
using Abt.Controls.SciChart.Visuals.Axes;
using Abt.Controls.SciChart;
using System.Windows;
using Abt.Controls.SciChart.Visuals.Annotations;
using System.Windows.Shapes;
using Abt.Controls.SciChart.Visuals.RenderableSeries;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
  class PointMarkerHelper
  {
    /// <summary>
    /// Size sets both Height and Width, so the marker is always a circle. The colours are written
    /// as text, and a WPF Color prints as a hex string such as #FFFF0000. A null strokeColor leaves
    /// the Stroke setter out entirely, so no outline is drawn.
    /// </summary>
    public static ControlTemplate CreateEllipse(int size, Color fillColor, Color? strokeColor = null)
    {
      string controlXaml = string.Format(
        @"<ControlTemplate>
                    <Ellipse Height=""{0}"" Width=""{0}"">
                      <Ellipse.Style>
                        <Style TargetType=""Ellipse"">
                          <Setter Property=""Visibility"" Value=""Visible""/>
                          <Setter Property=""Fill"" Value=""{1}""/>
                          {2}
                        </Style>
                      </Ellipse.Style>
                    </Ellipse>
                  </ControlTemplate>",
        size,
        fillColor,
        strokeColor == null ? string.Empty : string.Format(@"<Setter Property=""Stroke"" Value=""{0}""/>", strokeColor)
      );
      return LoadControl<ControlTemplate>(controlXaml);
    }

    /// <summary>
    /// The cast to T throws InvalidCastException if the parsed root element is not a T.
    /// </summary>
    private static T LoadControl<T>(string xaml)
    {
      // The text is encoded as ASCII, so any non-ASCII character would turn into '?'. The markup
      // built above contains only ASCII.
      using (var xamlReader = new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes(xaml)))
      {
        var context = new System.Windows.Markup.ParserContext();
        // Mapping the WPF presentation namespace as the default and the XAML namespace as "x" lets
        // the template omit xmlns declarations on its root element.
        context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
        context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");

        return (T)System.Windows.Markup.XamlReader.Load(xamlReader, context);
      }
    }
  }
}
