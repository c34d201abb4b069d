namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Converter for accelleration of user to accelleration of feedback in incs/s^2.
    /// </summary>
    public class DecelerationConverter : MarkupExtension, IValueConverter
    {        
        public DecelerationConverter()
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
            return ((uint)value * factorGroup.AccelerationIncs2User_trdVel);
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
            uint res = 0;

            if (double.TryParse(((string)value).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
            {
                res = (uint)(d * factorGroup.AccelerationUser2Incs_trdVel);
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
