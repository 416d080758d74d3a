/*
 * Shows an element when the bound value has non-empty text and otherwise uses NonVisibleValue,
 * which is Hidden by default; Inverted swaps the two outcomes.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ValueConverter = System.Windows.Data.IValueConverter;
using ConverterCulture = System.Globalization.CultureInfo;

namespace BrivoLin.Converters
{
    public class StringToVisibility : ValueConverter
    {
        public StringToVisibility()
        {
            this.NonVisibleValue = Visibility.Hidden;
            this.Inverted = false;
        }

        public StringToVisibility(Visibility nonVisible) : this()
        {
            this.NonVisibleValue = nonVisible;
        }

        public bool Inverted { get; set; }
        public Visibility NonVisibleValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, ConverterCulture culture)
        {
            var val = value == null ? String.Empty : value.ToString();
            // The value's ToString is tested, so whitespace such as " " counts as visible, and so
            // does any non-string object with non-empty text.
            bool visible = (!String.IsNullOrEmpty(val));

            if (Inverted)
            {
                return visible ? this.NonVisibleValue : Visibility.Visible;
            }
            return visible ? Visibility.Visible : this.NonVisibleValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, ConverterCulture culture)
        {
            // ConvertBack can only restore the converter parameter or the empty string, and it
            // treats Hidden and Collapsed alike.
            if ((Visibility)value == Visibility.Visible)
            {
                return this.Inverted ? String.Empty : parameter;
            }
            return this.Inverted ? parameter : String.Empty;
        }
    }
}
