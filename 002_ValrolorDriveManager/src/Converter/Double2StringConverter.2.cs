namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Data;
    using System.Windows.Markup;

    /// <summary>
    /// Converter for double2string.
    /// </summary>
    public class Double2StringConverter : MarkupExtension, IValueConverter
    {        
        public Double2StringConverter()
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
            string res = string.Empty;

            if ((double)value == -1.0)
            {
                if (string.Compare(Thread.CurrentThread.CurrentUICulture.ToString(), "en") == 0)
                {
                    res = "Disabled";
                }
                else
                {
                    res = "Disabilitato";
                }
            }
            else
            {
                res = ((double)value).ToString();
            }
            

            return res;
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
            float f = 0f;

            if (float.TryParse(((string)value).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
            {
                res = f;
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
