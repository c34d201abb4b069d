/*
 * Maps an unsigned velocity window from the drive to a user-unit number rounded to two decimals,
 * and maps typed text back to the unsigned value. The value uint.MaxValue stands for a disabled
 * window, shown as a localized marker. Scale factors come from the active axis through the static
 * TreeViewManager on each call, so the same raw value shows differently per axis. Convert returns
 * null while no axis is active.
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
    /// Converter from/to unsigned int32 to double with unit
    /// </summary>
    public class Velocity2Uint32Converter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Velocity2Uint32Converter"/> class.
        /// </summary>
        public Velocity2Uint32Converter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts an unsigned int32 value to a double value.
        /// When value is the maximum unsigned int32, it converts to a disabled string marker.
        /// </summary>
        /// <param name="value">The unsigned int32 from controller/model.</param>
        /// <param name="targetType">The type of the target.</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The value for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            uint uintValue = (uint)value;

            // The disabled value is the top of the range instead of zero, so a zero window stays
            // an ordinary number.
            if (uint.MaxValue == uintValue)
            {
                return Resources.UIStrings.labelVelocityTrackingErrorWindowDisabled;
            }

            // With VelocityIncs2User_trdVel of 0.5, 4001 shows as 2000.5.
            return Math.Round(uintValue * FactorGroup.VelocityIncs2User_trdVel, 2);
        }

        /// <summary>
        /// Converts a string value to unsigned int32 value.
        /// </summary>
        /// <param name="value">The string value from view.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error the minimum unsgined int32 value will return, otherwise the int32 for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            uint uintValue = 0;
            double dblValue;

            // Either comma or dot is accepted as the decimal separator before invariant parsing.
            string strToConvert = ((string)value).Replace(",", ".");

            // The marker maps back to uint.MaxValue, the value Convert shows as the marker.
            if (strToConvert == Resources.UIStrings.labelVelocityTrackingErrorWindowDisabled)
            {
                return uint.MaxValue;
            }

            if (double.TryParse(strToConvert,
                NumberStyles.Float, CultureInfo.InvariantCulture, out dblValue))
            {
                //Convert into Inc
                if (dblValue * FactorGroup.VelocityUser2Incs_trdVel > uint.MaxValue)
                {
                    //round down to biggest value
                    dblValue = uint.MaxValue / FactorGroup.VelocityUser2Incs_trdVel;
                }
                else if (dblValue * FactorGroup.VelocityUser2Incs_trdVel < 0)
                {
                    //round up to smallest value
                    dblValue = 0;
                }
                // Products above uint.MaxValue are pulled back to the top of the range and
                // negative ones become 0, so the cast sees only values from 0 up. The cast
                // truncates: with VelocityUser2Incs_trdVel of 2, 10.7 gives 21 and -5 gives 0.
                uintValue = (uint)(dblValue * FactorGroup.VelocityUser2Incs_trdVel);
            }

            // Text that does not parse returns 0.
            return uintValue;
        }

        #endregion method

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #endregion
    }
}
