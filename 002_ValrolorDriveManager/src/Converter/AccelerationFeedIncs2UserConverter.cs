/*
 * Scales a float acceleration from the model to the user's unit for display and turns typed text
 * back into a float. It reads AccelerationIncs2User_trdVel and AccelerationUser2Incs_trdVel from
 * the active axis through the static TreeViewManager on each call. Convert returns the unrounded
 * double product; ConvertBack narrows to float. Both return null while no axis is active.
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
    public class AccelerationFeedIncs2UserConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AccelerationFeedIncs2UserConverter"/> class.
        /// </summary>
        public AccelerationFeedIncs2UserConverter() { }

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

            // The value must be a boxed float and the double result is not rounded; with
            // AccelerationIncs2User_trdVel of 0.25, 10 shows as 2.5.
            return (float)value * FactorGroup.AccelerationIncs2User_trdVel;
        }

        /// <summary>
        /// Converts a string value to float value.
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

            float flValue = 0;
            double dblValueInput;

            // Input parses as double with either separator, keeping full precision until the final
            // narrowing; failing text gives 0f.
            if (double.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out dblValueInput))
            {
                // Narrowed to float to match the model; with AccelerationUser2Incs_trdVel of 2,
                // "0.75" gives 1.5f, and products past the float range become infinity.
                flValue = (float)(dblValueInput * FactorGroup.AccelerationUser2Incs_trdVel);
            }

            return flValue;
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Stateless, so the markup extension returns itself.
            return this;
        }

        #endregion MarkupExtension
    }
}
