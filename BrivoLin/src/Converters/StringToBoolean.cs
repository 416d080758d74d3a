/*
 * Checks a bound string against the converter parameter, as for radio buttons sharing one
 * property; ConvertBack writes the parameter when checked and the empty string otherwise, and
 * Inverted flips both directions.
 */
using System;
using ValueConverter = System.Windows.Data.IValueConverter;
using ConverterCulture = System.Globalization.CultureInfo;

namespace BrivoLin.Converters
{
    public class StringToBoolean : ValueConverter
    {
        public StringToBoolean()
        {
            this.Inverted = false;
        }

        public bool Inverted { get; set; }

        public object Convert(object value, Type targetType, object parameter, ConverterCulture culture)
        {
            // Null becomes empty on both sides and == is ordinal, so null matches "" but "a" does
            // not match "A".
            var val = value == null ? String.Empty : value.ToString();
            var param = parameter == null ? String.Empty : parameter.ToString();

            if (val == param)
                return this.Inverted ? false : true;

            return this.Inverted ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, ConverterCulture culture)
        {
            if (this.Inverted ? !(bool)value : (bool)value)
                return parameter;

            return string.Empty;
        }
    }
}
