/*
 * Scales an unsigned deceleration from the model to the user's unit for display and turns typed
 * text back into an unsigned value. It reads AccelerationIncs2User_trdVel and
 * AccelerationUser2Incs_trdVel from the active axis through the static TreeViewManager on each
 * call. Unlike most converters here, Convert does not round, so every double digit reaches the
 * view. Both return null while no axis is active.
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
    public class DecelerationConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DecelerationConverter"/> class.
        /// </summary>
        public DecelerationConverter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts an unsigned int32 value to string value
        /// </summary>
        /// <param name="value">The unsigned int32 from controller/model.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error a zero string value will return, otherwise the double string for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            // The value must be a boxed uint; with AccelerationIncs2User_trdVel of 0.01, 250 shows
            // as 2.5.
            return (uint)value * FactorGroup.AccelerationIncs2User_trdVel;
        }

        /// <summary>
        /// Converts a string value to unsigned int32 value.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error zero will return, otherwise the unsigned int32 for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            uint uintValue = 0;
            double dblValue;

            // Commas become dots so either separator parses under the invariant culture; failing
            // text returns 0.
            if (double.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out dblValue) && dblValue >= 0)
            {
                // The cast truncates the fraction: with AccelerationUser2Incs_trdVel of 100, 2.579
                // gives 257.
                uintValue = (uint)(dblValue * FactorGroup.AccelerationUser2Incs_trdVel);
            }

            return uintValue;
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Stateless, so the instance itself is the converter.
            return this;
        }

        #endregion MarkupExtension
    }
}
