/*
 * Scales a whole-number velocity from the model to the user's unit for display and turns typed
 * numbers back into whole numbers. It uses the active axis factors, read through the static TreeViewManager on
 * each call. Convert multiplies by VelocityRpm2User_trdVel and rounds to two decimals; ConvertBack
 * multiplies by VelocityUser2Rpm_trdVel. Both return null while no axis is active.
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
    public class VelocityUser2Int32RpmConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityUser2Int32RpmConverter"/> class.
        /// </summary>
        public VelocityUser2Int32RpmConverter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts a int32 value to string value
        /// </summary>
        /// <param name="value">The int32 from controller/model.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error a zero string value will return, otherwise the double string for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            // The value must be a boxed int; with VelocityRpm2User_trdVel of 0.1, 1234 shows as
            // 123.4.
            return Math.Round(((int)value) * FactorGroup.VelocityRpm2User_trdVel, 2);
        }

        /// <summary>
        /// Converts a string value to int32 value.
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
            double parsedValue;

            // NumberStyles.Float accepts decimal numbers with an optional sign. After the
            // comma swap "12,5" becomes "12.5", which parses, as does "-40".
            if (double.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue))
            {
                // The product is rounded and returned as int; with
                // VelocityUser2Rpm_trdVel of 10, typing 12 gives 120.
                dblValue = Math.Round(parsedValue * FactorGroup.VelocityUser2Rpm_trdVel);
            }

            return (int)dblValue;
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // No state is held, so this instance is the converter handed to the binding.
            return this;
        }

        #endregion MarkupExtension
    }
}
