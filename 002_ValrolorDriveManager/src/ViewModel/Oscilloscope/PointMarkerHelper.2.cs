/*
 * Builds WPF control templates for chart point markers by formatting a XAML string and parsing it
 * at run time. CreateEllipse fills in the size, the fill colour and an optional stroke setter.
 * LoadControl then parses the text into the requested object, with the WPF namespaces supplied
 * through a parser context.
 */
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Valrolor.DriveManager.ViewModel.Oscilloscope
{
    internal class PointMarkerHelper
    {
        /// <summary>
        /// The size sets both height and width, so the marker is always a circle; colours format as
        /// #AARRGGBB, so CreateEllipse(8, Colors.Red) gives an 8 by 8 ellipse filled "#FFFF0000"
        /// with no Stroke setter. Literal braces added to the template must be doubled for
        /// string.Format.
        /// </summary>
        public static ControlTemplate CreateEllipse(int size, Color fillColor, Color? strokeColor = null)
        {
            return LoadControl<ControlTemplate>(string.Format(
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
                  </ControlTemplate>", size, fillColor,
                strokeColor.HasValue ? string.Format(@"<Setter Property=""Stroke"" Value=""{0}""/>", (Color)strokeColor) : string.Empty));
        }

        private static T LoadControl<T>(string xaml)
        {
            // ASCII covers the formatted text, which holds only tags, digits and colour hex.
            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes(xaml)))
            {
                var parserContext = new ParserContext();
                // The template text declares no xmlns, so the standard WPF presentation namespace
                // is registered as the default and the XAML language namespace under the x prefix.
                parserContext.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                parserContext.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
                return (T)XamlReader.Load(stream, parserContext);
            }
        }
    }
}
