namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;

    using Valrolor.DriveManager.Resources;
    using Valrolor.DriveManager.ViewModel;
    using UnitConversion = Valrolor.DriveManager.ViewModel.UnitConversion;

    /// <summary>
    /// Converter for position of user to position of feedback.
    /// </summary>
    public class SWPositionLimit2Int32Converter : MarkupExtension, IValueConverter
    {
        public SWPositionLimit2Int32Converter()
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
            int val = (int)value;
            if (val == 0)
            {
                return UIStrings.labelFollowingErrorWindowDisabled;
            }
            return Math.Round(val * factorGroup.PositionIncs2User_itf, 2);
            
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

            int res = 0;
            string s = ((string)value).Replace(",", ".");

            if (s == UIStrings.labelFollowingErrorWindowDisabled)
            {
                return 0;
            }

            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
            {
                if ((v * factorGroup.PositionUser2Incs_itf) > int.MaxValue)
                {
                    v = int.MaxValue / factorGroup.PositionUser2Incs_itf;
                }
                else if ((v * factorGroup.PositionUser2Incs_itf) < int.MinValue)
                {
                    v = int.MinValue / factorGroup.PositionUser2Incs_itf;
                }

                res = (int)(v * factorGroup.PositionUser2Incs_itf);
            }
            else
            {
                return DependencyProperty.UnsetValue;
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
