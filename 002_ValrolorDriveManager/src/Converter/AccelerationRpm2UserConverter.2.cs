namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Converter for accelleration of user to accelleration of feedback in rpm/s.
    /// </summary>
    public class AccelerationRpm2UserConverter : MarkupExtension, IValueConverter
    {        
        public AccelerationRpm2UserConverter()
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
            return ((float)(float)value * factorGroup.AccelerationRpm2User_trdVel);
        }

        /// <summary>
        /// Method used to convert back.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <param name="targetType">target type.</param>
        /// <param name="parameter">parameter to use in the conversion.</param>
        /// <param name="culture">culture of the ui.</param>
        /// <returns>null if the ActiveDriveSetup object is null.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (TreeViewManager.ActiveAxis == null)
            {
                return null;
            }

            UnitConversion.FactorGroup factorGroup = TreeViewManager.ActiveAxis.FactorGroup;
            float res = 0;

            if (double.TryParse(((string)value).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                res = (float)(d * factorGroup.AccelerationUser2Rpm_trdVel);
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
