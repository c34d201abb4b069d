namespace Valrolor.DriveManager.Converter
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;
    using Valrolor.DriveManager.ViewModel;

    /// <summary>
    /// Converter for position of user to position of feedback.
    /// </summary>
    public class Position2Int32Converter : MarkupExtension, IValueConverter
    {        
        public Position2Int32Converter()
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
            return Math.Round((int)value * factorGroup.PositionIncs2User_itf, 2);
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

            double d = 0;
            int res = 0;

            if (double.TryParse(((string)value).Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {               
                if ((d * factorGroup.PositionUser2Incs_itf) > int.MaxValue)
                {
                    d = int.MaxValue/factorGroup.PositionUser2Incs_itf;
                }
                else if ((d * factorGroup.PositionUser2Incs_itf) < int.MinValue)
                {
                    d = int.MinValue / factorGroup.PositionUser2Incs_itf;
                }

                res = (int)(d * factorGroup.PositionUser2Incs_itf);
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
