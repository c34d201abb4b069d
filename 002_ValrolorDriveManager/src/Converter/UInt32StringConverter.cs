/*
 * Shows an unsigned value as uppercase hexadecimal text and parses hex text back, with no axis or
 * scale factors involved. ConvertBack uses uint.Parse with NumberStyles.HexNumber, which accepts
 * upper or lower case digits without a 0x prefix. It throws on other text or on values above
 * FFFFFFFF instead of returning a default.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Valrolor.DriveManager.Converter
{
    /// <summary>
    /// Converter from/to hex string to unsgined int32
    /// </summary>
    public class UInt32StringConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="UInt32StringConverter"/> class.
        /// </summary>
        public UInt32StringConverter() { }

        #endregion ctor
        #region method
        /// <summary>
        /// Converts a unsigend int32 value to HEX string
        /// </summary>
        /// <param name="value">The uint32 value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>No hex value, will return a empty string, otherwize the hex string</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string outValue = string.Empty;

            // A null source gives an empty string instead of failing in the cast below.
            if (null == value)
               return outValue;

            // Format "X" adds no prefix and no leading zeros: 255 gives "FF" and 4096 gives
            // "1000".
            return ((uint)value).ToString("X");
        }

        /// <summary>
        /// Converts a HEX string value to unsignend int32 value.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The unsigned int32 for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>

            uint.Parse((string)value, NumberStyles.HexNumber);

        #endregion method

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

        #endregion
    }
}
