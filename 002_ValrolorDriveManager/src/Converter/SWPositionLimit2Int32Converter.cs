/*
 * Turns a signed increment count from the drive into a user-unit number rounded to two decimals,
 * and turns typed text back into increments. Zero stands for a disabled window, which both
 * directions exchange for a localized marker string. Both methods read the scale factors of the
 * active axis through the static TreeViewManager on every call, so results follow the selected
 * axis and nothing is cached. Without an active axis both return null.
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
    /// Converter from/to value without limits and hardware limit/application parameter
    /// </summary>
    public class SWPositionLimit2Int32Converter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SWPositionLimit2Int32Converter"/> class.
        /// </summary>
        public SWPositionLimit2Int32Converter() { }

        #endregion ctor
        #region method
        /// <summary>
        /// Converts a int32 value to string value.
        /// When value is zero, it converts to a diabled string marker.
        /// little bit odd behavior. This converter must used instead of PositionUser2Int32Converter.
        /// </summary>
        /// <param name="value">The int32 from controller/model.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The string for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            // Zero never reaches the scaling, so a zero window always shows as the marker rather
            // than as 0.
            int intValue = (int)value;
            if (0 == intValue)
            {
                return Resources.UIStrings.labelFollowingErrorWindowDisabled;
            }

            // The result is a double, not text; if PositionIncs2User_itf were 0.001, 12346
            // increments would show as 12.35.
            return Math.Round((intValue) * FactorGroup.PositionIncs2User_itf, 2);
        }


        /// <summary>
        /// Converts a string value to int32 value.
        /// When a string with a dissabled marker is given, zero is returned.
        /// little bit odd behavior. This converter must used instead of PositionUser2Int32Converter.
        /// </summary>
        /// <param name="value">The string value from view.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error DependencyProperty.UnsetValue will return, otherwise the int32 for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            int intValue = 0;
            //Gets a double value from the string, where the delimiter for floating
            //point is ., and
            //allocates that value to dblValue when the text box isn't null.
            double dblValue;

            // Commas become dots so that both decimal separators parse under the invariant
            // culture: "1,5" and "1.5" both read as 1.5.
            string strToConvert = ((string)value).Replace(",", ".");

            // The marker maps back to zero, the value Convert turns into the marker, so an
            // untouched field round-trips unchanged.
            if (strToConvert == Resources.UIStrings.labelFollowingErrorWindowDisabled)
            {
                return 0;
            }

            // Unparsable text returns DependencyProperty.UnsetValue, so the limit is not written.
            if (double.TryParse(strToConvert,
                NumberStyles.Float, CultureInfo.InvariantCulture, out dblValue))
            {
                //Convert into Inc, truncates to integer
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
                // The clamp above keeps the product inside the int range before the cast, which
                // truncates toward zero. With PositionUser2Incs_itf of 1000, 1.2349 gives 1234 and
                // 3000000 is cut back to about int.MaxValue.
                intValue = (int)(dblValue * FactorGroup.PositionUser2Incs_itf);
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }

            return intValue;
        }

        #endregion method

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion MarkupExtension
    }
}
