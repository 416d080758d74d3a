/*
 * Maps a boolean to Visibility for WPF bindings, optionally inverting the input first, with the
 * hidden state set to Hidden by default or to another value through the property or the second
 * constructor.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ValueConverter = System.Windows.Data.IValueConverter;
using ConverterCulture = System.Globalization.CultureInfo;

namespace BrivoLin.Converters
{
    public class BooleanToVisibility : ValueConverter
    {
        public BooleanToVisibility()
        {
            this.NonVisibleValue = Visibility.Hidden;
            this.Inverted = false;
        }

        public BooleanToVisibility(Visibility nonVisible) : this()
        {
            this.NonVisibleValue = nonVisible;
        }

        public bool Inverted { get; set; }
        public Visibility NonVisibleValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, ConverterCulture culture)
        {
            var val = (bool)value;
            var visiblity = Visibility.Visible;

            if (this.Inverted)
                val = !val;

            return val ? visiblity : this.NonVisibleValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, ConverterCulture culture)
        {
            // Any value other than Visible, whether Hidden or Collapsed, reads as false before
            // inversion, so NonVisibleValue plays no part here; with Inverted set, Collapsed
            // becomes true.
            var visible = (Visibility)value == Visibility.Visible;

            return this.Inverted ? !visible : visible;
        }
    }
}
