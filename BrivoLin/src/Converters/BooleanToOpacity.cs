/*
 * WPF converter from a boolean to an opacity: true gives full opacity, false gives the settable
 * FalseOpacity (0.5 by default), and ConvertBack compares against that same threshold.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace BrivoLin.Converters
{
    public class BooleanToOpacity : IValueConverter
    {
        public BooleanToOpacity()
        {
            this.FalseOpacity = 0.5;
        }

        public double FalseOpacity { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (bool)value;
            var opacity = this.FalseOpacity;

            // The conditional has type double, so true comes back as 1.0; a value that is not a
            // boolean fails the cast above.
            return val ? 1 : opacity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((double)value > this.FalseOpacity)
                return true;

            return false;
        }
    }
}
