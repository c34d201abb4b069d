/*
 * Converts velocities between rad/s on the model side and rpm in the view using fixed constants.
 * Unlike the axis-based converters, it needs no active axis and never returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Valrolor.DriveManager.Converter
{
    /// <summary>
    /// Converter from/to velocity in rad/s to rpm
    /// </summary>
    public class VelocityRads2RpmConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The two constants are reciprocals, 60/(2π) and (2π)/60, so converting one way and back
        /// returns the starting value apart from rounding.
        /// </summary>
        private const double RADS2RPM = 9.54929658551372;
        private const double RPM2RADS = 0.10471975511965978;
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityRads2RpmConverter"/> class.
        /// </summary>
        public VelocityRads2RpmConverter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts a float value in rad/s to rpm
        /// </summary>
        /// <param name="value">The float from controller/model.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The rpm value for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed float; 10 rad/s shows as 95.49 rpm after rounding to two
            // decimals.
            return Math.Round((float)value * RADS2RPM, 2);
        }

        /// <summary>
        /// Converts a string value in rpm to rad/s.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error zero will return, otherwise the value for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dblValue = 0;

            float flValue;

            // Either separator is accepted under the invariant culture; failing text returns 0.
            if (float.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out flValue))
            {
                // Returns a double even though the model side is float; 100 rpm gives about 10.472
                // rad/s.
                dblValue = flValue * RPM2RADS;
            }

            return dblValue;
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Stateless, so the markup extension returns itself.
            return this;
        }

        #endregion MarkupExtension
    }
}
