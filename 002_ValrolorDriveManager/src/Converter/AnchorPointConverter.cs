/*
 * Computes one coordinate of an anchor point on an element, measured in the coordinate space of a
 * Grid, for use in a multi-binding. values[0] must be the element and values[3] the Grid;
 * values[1] and values[2] are not read. The converter parameter names the anchor as a side prefix
 * plus an X or Y suffix. Every case that cannot produce a coordinate returns 0 as a double.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Valrolor.DriveManager.Converter
{
    /// <summary>
    /// Calculates an anchor point coordinate of an element relative to a grid.
    /// </summary>
    /// <seealso cref="System.Windows.Data.IMultiValueConverter" />
    public class AnchorPointConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="P:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> if it is available, or else will use the default value.A return value of <see cref="P:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than four values, a null or unset element, or a fourth value that is not a
            // Grid all give 0.
            if (values == null || values.Length < 4 || values[0] == null || values[0] == DependencyProperty.UnsetValue ||
                !(values[3] is Grid grid))
                return 0d;

            if (!(values[0] is FrameworkElement element))
                return 0d;

            // An element not yet loaded gives 0, since its position and ActualWidth come from
            // layout.
            if (!element.IsLoaded)
                return 0d;
            try
            {
                // Gives the element's top-left corner in Grid coordinates; if the two share no
                // visual tree this throws and the catch returns 0.
                Point p = element.TranslatePoint(new Point(0, 0), grid);
                // A missing or non-string parameter leaves param null, and the dereference below
                // ends in the catch with 0.
                string param = parameter as string;

                // The suffix picks the axis and the prefix the side: "RightX" gives the right
                // edge, "TopX" and "BottomX" the horizontal center, and "LeftY" the vertical
                // middle. With p.X of 40 and ActualWidth of 100, "RightX" gives 140 and "CenterX"
                // gives 90.
                if (param.EndsWith("X"))
                {
                    if (param.StartsWith("Left")) return p.X;
                    if (param.StartsWith("Right")) return p.X + element.ActualWidth;
                    if (param.StartsWith("Bottom") || param.StartsWith("Top") || param.StartsWith("Center"))
                        return p.X + (element.ActualWidth / 2);
                }
                else if (param.EndsWith("Y"))
                {
                    if (param.StartsWith("Top")) return p.Y;
                    if (param.StartsWith("Bottom")) return p.Y + (element.ActualHeight);
                    if (param.StartsWith("Left") || param.StartsWith("Right") || param.StartsWith("Center"))
                        return p.Y + (element.ActualHeight / 2);
                }
            }
            catch
            {
                return 0d;
            }

            // A parameter matching no known suffix or prefix, such as "LeftZ" or "MiddleX", falls
            // through to 0.
            return 0d;
        }
        /// <summary>
        /// Not used.
        /// Converts the binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <exception cref="System.NotSupportedException">AnchorConverter is only one way</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("AnchorConverter is only one way");
        }
    }
}
