/*
 * Converts signed positions between drive increments and the user's unit. Increments become a
 * double rounded to two decimals, and typed text becomes increments clamped to the int range. The
 * factors are read from the active axis through the static TreeViewManager on every call, and both
 * directions return null while no axis is active. Zero is an ordinary position here, with no
 * disabled marker.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Valrolor.DriveManager.ViewModel;
using UnitConversion = Valrolor.DriveManager.ViewModel.UnitConversion;

namespace Valrolor.DriveManager.Converter
{
    /// <summary>
    /// Converter from/to incremantal int32 to double with unit in user defence
    /// </summary>
    public class Position2Int32Converter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Position2Int32Converter"/> class.
        /// </summary>
        public Position2Int32Converter() { }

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

            // The value must be a boxed int; with PositionIncs2User_itf of 0.001, -12346
            // increments show as -12.35.
            return Math.Round(((int)value) * FactorGroup.PositionIncs2User_itf, 2);
        }

        /// <summary>
        /// Converts a string value to int32 value.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error DependencyProperty.UnsetValue will return, otherwise the int32 for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            int outValue = 0;
            double dblValue;

            // Commas become dots so both separators parse under the invariant culture; text that
            // fails to parse returns DependencyProperty.UnsetValue so the model is not written.
            if (double.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out dblValue))
            {
                //Convert into Inc
                if (dblValue * FactorGroup.PositionUser2Incs_itf > int.MaxValue)
                {
                    //round down to biggest value
                    dblValue = int.MaxValue / FactorGroup.PositionUser2Incs_itf;
                }
                else if (dblValue * FactorGroup.PositionUser2Incs_itf < int.MinValue)
                {
                    //round up to smallest value
                    dblValue = int.MinValue / FactorGroup.PositionUser2Incs_itf;
                }
                // Out-of-range products are clamped by dividing the int limit by the factor, and
                // the cast truncates toward zero. With PositionUser2Incs_itf of 1000, -0.0019
                // gives -1, not -2, and 5000000 is held near int.MaxValue.
                outValue = (int)(dblValue * FactorGroup.PositionUser2Incs_itf);
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            return outValue;
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Holds no state, so the instance made for the XAML markup use serves as the converter
            // itself.
            return this;
        }

        #endregion MarkupExtension
    }
}
