/*
 * Scales a float velocity from the model to the user's unit for display and parses typed decimals
 * back. It reads VelocityRpm2User_trdVel and VelocityUser2Rpm_trdVel from the active axis through
 * the static TreeViewManager on each call. Convert rounds to two decimals; ConvertBack returns an
 * unrounded double. Both return null while no axis is active.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

using Valrolor.DriveManager.ViewModel;
using UnitConversion = Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.Converter
{
    /// <summary>
    /// Converter from/to incremantal int32 to double with unit in user defence
    /// </summary>
    public class VelocityUser2RpmConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityUser2RpmConverter"/> class.
        /// </summary>
        public VelocityUser2RpmConverter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts a float value to string value
        /// </summary>
        /// <param name="value">The float from controller/model.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error a zero string value will return, otherwise the double string for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            // The value must be a boxed float, widened to double for the multiply; with a factor
            // of 2, 12.5 shows as 25.
            return Math.Round(((float)value) * FactorGroup.VelocityRpm2User_trdVel, 2);
        }

        /// <summary>
        /// Converts a string value to double value.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error zero will return, otherwise the value for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            double dblValue = 0;
            float flValue;

            // Text is parsed as float with either separator; text that fails returns 0 as a
            // double.
            if (float.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out flValue))
            {
                // The float is widened before scaling, so float rounding of the input carries into
                // the double: "0.1" becomes about 0.100000001 before the multiply. With a factor
                // of 2, "1.5" gives 3.0.
                dblValue = flValue * FactorGroup.VelocityUser2Rpm_trdVel;
            }

            return dblValue;
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Stateless, so the markup extension returns itself as the converter.
            return this;
        }

        #endregion MarkupExtension
    }
}
