namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Converter for Velocity rad/s to rpm.
    /// </summary>
    public class VelocityRads2RpmConverter : MarkupExtension, IValueConverter
    {
        private const double RADS2RPM = 9.54929658551372;
        private const double RPM2RADS = 0.10471975511965978;
        
        public VelocityRads2RpmConverter()
        {
           
        }

        /// <summary>
        /// Method used to convert.
        /// </summary>
        /// <param name="value">value to convert.</param>
        /// <param name="targetType">target type.</param>
        /// <param name="parameter">parameter to use in the conversion.</param>
        /// <param name="culture">culture of the ui.</param>
        /// <returns>converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Round((float)value * RADS2RPM, 2);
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

            double res = 0;
            float result;

            if (float.TryParse(((string)value).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                res = result * RPM2RADS;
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
