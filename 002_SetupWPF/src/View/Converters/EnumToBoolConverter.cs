/*
 * Binds an enum property to a boolean, for example one radio button per member. Convert reports
 * whether the bound value equals the member named in the converter parameter, and ConvertBack
 * returns that member when the control turns true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SetupWPF.View.Converters
{
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumString = parameter as string;
            if (enumString == null)
                return DependencyProperty.UnsetValue;

            // A value that is not a defined member of its enum yields UnsetValue instead of true
            // or false.
            if (!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            var enumValue = Enum.Parse(value.GetType(), enumString);

            return enumValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var enumString = parameter as string;

            // An unchecked button leaves the choice to the button checked in its place.
            if (Equals(value, false))
                return Binding.DoNothing;

            if (enumString != null)
                return Enum.Parse(targetType, enumString);

            return DependencyProperty.UnsetValue;
        }
    }
}
