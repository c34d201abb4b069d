namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    using Valrolor.DriveManager.Resources;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Converter for velocity of user to velocity of feedback.
    /// </summary>
    public class Velocity2Uint32Converter : MarkupExtension, IValueConverter
    {
        public Velocity2Uint32Converter()
        {

        }

        /// <summary>
        /// Method used to convert.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <param name="targetType">target type.</param>
        /// <param name="parameter">parameter to use in the conversion.</param>
        /// <param name="culture">culture of the ui.</param>
        /// <returns>null if the ActiveDriveSetup object is null.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (TreeViewManager.ActiveAxis == null)
            {
                return null;
            }

            UnitConversion.FactorGroup factorGroup = TreeViewManager.ActiveAxis.FactorGroup;
            uint val = (uint)value;
            if (val == uint.MaxValue)
            {
                return UIStrings.labelVelocityTrackingErrorWindowDisabled;
            } 
            return Math.Round(val * factorGroup.VelocityIncs2User_trdVel, 2);
        }

        /// <summary>
        /// Method used to convert back.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <param name="targetType">target type.</param>
        /// <param name="parameter">parameter to use in the conversion.</param>
        /// <param name="culture">culture of the ui.</param>
        /// <returns>converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UnitConversion.FactorGroup factorGroup = TreeViewManager.ActiveAxis.FactorGroup;

            uint res = 0;
            string s = ((string)value).Replace(",", ".");

            if (s == UIStrings.labelVelocityTrackingErrorWindowDisabled)
            {
                return uint.MaxValue;
            }

            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
            {
                if ((v * factorGroup.VelocityUser2Incs_trdVel) > uint.MaxValue)
                {
                    v = uint.MaxValue / factorGroup.VelocityUser2Incs_trdVel;
                }
                else if ((v * factorGroup.VelocityUser2Incs_trdVel) < 0)
                {
                    v = 0;
                }

                res = (uint)(v * factorGroup.VelocityUser2Incs_trdVel);
            }

            return res;
        }


        /// <summary>
        /// Method used to provide the value.
        /// </summary>
        /// <param name="serviceProvider">service provider.</param>
        /// <returns>converter.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
