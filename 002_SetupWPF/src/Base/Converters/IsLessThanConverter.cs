/*
 * Value converter that returns true when the bound number is below the parameter or is exactly
 * 100, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SetupWPF.Base.Converters
{
    public class IsLessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            var first = System.Convert.ToDouble(value);
            var second = System.Convert.ToDouble(parameter);
            // For example, value 40 with parameter 50 gives true, value 60 gives false, and value
            // 100 gives true whatever the parameter is.
            return first < second || first == 100d;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new Exception("Nope.");
        }
    }
}
