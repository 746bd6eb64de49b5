/*
 * Reports whether a bound value is present, returning a boxed true for any non-null value and
 * false for null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace DravoVo
{
    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use works; writing back through it throws.
            throw new NotImplementedException();
        }
    }
}
