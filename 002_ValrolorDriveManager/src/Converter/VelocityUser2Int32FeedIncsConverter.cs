/*
 * Scales a whole-number velocity from the model to the user's unit and turns typed numbers
 * back. It reads VelocityIncs2User_trdVel and VelocityUser2Incs_trdVel from the active axis
 * through the static TreeViewManager at each call. Convert rounds to two decimals; ConvertBack
 * returns an int32 rounded to the nearest whole number. Both return null while no axis is active.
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
    /// Converter from/to incremantal int32 to double with unit in user defence
    /// </summary>
    public class VelocityUser2Int32FeedIncsConverter : MarkupExtension, IValueConverter
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="VelocityUser2Int32FeedIncsConverter"/> class.
        /// </summary>
        public VelocityUser2Int32FeedIncsConverter() { }

        #endregion ctor
        #region method

        /// <summary>
        /// Converts a int32 value to string value
        /// </summary>
        /// <param name="value">The int32 from controller/model.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error a zero string value will return, otherwise the double string for view.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            // The value must be a boxed int; with VelocityIncs2User_trdVel of 0.25, 1001 shows as
            // 250.25.
            return Math.Round(((int)value) * FactorGroup.VelocityIncs2User_trdVel, 2);
        }

        /// <summary>
        /// Converts a string value to int32 value.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>At error zero will return, otherwise the value for model/controller</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == TreeViewManager.ActiveAxis) return null;

            UnitConversion.FactorGroup FactorGroup =
                TreeViewManager.ActiveAxis.FactorGroup;

            double dblValue = 0;
            double dblInput;

            // Signed decimal numbers parse under NumberStyles.Float; "3,7" turns into "3.7".
            if (double.TryParse(((string)value).Replace(",", "."),
                NumberStyles.Float, CultureInfo.InvariantCulture, out dblInput))
            {
                // The product is rounded to the nearest int on return; with
                // VelocityUser2Incs_trdVel of 4, typing 25 gives 100.
                dblValue = dblInput * FactorGroup.VelocityUser2Incs_trdVel;
            }

            // On a parse failure this is still the initial 0.
            return (int)Math.Round(dblValue);
        }

        #endregion Conversion methods

        #region MarkupExtension
        /// <inheritdoc/>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Stateless, so the markup extension hands out itself.
            return this;
        }

        #endregion MarkupExtension
    }
}
