/*
 * Shows a double as text, with -1 standing for disabled, and parses typed text back to a double
 * with either decimal separator. No axis factors are used; the disabled wording depends on the UI
 * culture of the calling thread.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Threading;

namespace Valrolor.DriveManager.Converter
{
    /// <summary>
    /// Converter from/to string to double
    /// </summary>
    public class Double2StringConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="Double2StringConverter"/> class.
        /// </summary>
        public Double2StringConverter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts a double value to string value
        /// </summary>
        /// <param name="value">The double value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>A disabled marker for -1, otherwise the double string for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string outValue = string.Empty;

            // Only exactly -1 is the disabled value; -1.0001 prints as a number.
            if ((double)value == -1)
            {
                //dissabled
                if (0 == string.Compare(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName, "en"))
                {
                    outValue = "Disabled";
                }
                else
                {
                    outValue = "Disabilitato";
                }
            }
            else
            {
                // ToString without arguments uses the current culture, so 2.5 may print as "2,5";
                // ConvertBack turns that comma back into a dot.
                outValue = ((double)value).ToString();
            }
            return outValue;
        }
        /// <summary>
        /// Converts a string value to double value.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error a zero double value will return, otherwise the double for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dblValue = 0;

            double flValue;

            // Parsing goes straight to double, so a typed "0.1" returns 0.1;
            // text that is not a number, the disabled words included, gives 0.
            if (double.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out flValue))
            {
                dblValue = flValue;
            }

            return dblValue;
        }
        #endregion method

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Stateless, so the instance itself is the converter.
            return this;
        }

        #endregion MarkupExtension
    }
}
