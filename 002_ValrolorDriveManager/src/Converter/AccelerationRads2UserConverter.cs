/*
 * Scales a float acceleration from the model to the user's unit for display and turns typed text
 * back into a float. It reads AccelerationRads2User_trdVel and AccelerationUser2Rads_trdVel from
 * the active axis through the static TreeViewManager on each call. Convert rounds to two decimals;
 * ConvertBack returns a float, matching the model type. Both return null while no axis is active.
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
    public class AccelerationRads2UserConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AccelerationRads2UserConverter"/> class.
        /// </summary>
        public AccelerationRads2UserConverter() { }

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

            // The value must be a boxed float; with AccelerationRads2User_trdVel of 3, 1.5 shows
            // as 4.5.
            return Math.Round((float)value * FactorGroup.AccelerationRads2User_trdVel, 2);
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
            float flValueInput;

            // Input is parsed as float after commas become dots; failing text returns the initial
            // 0f.
            if (float.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out flValueInput))
            {
                // The double product is narrowed back to float, so digits beyond float precision
                // are dropped. With AccelerationUser2Rads_trdVel of 0.5, "9" gives 4.5f; products
                // past the float range become infinity.
                flValue = (float)(flValueInput * FactorGroup.AccelerationUser2Rads_trdVel);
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
