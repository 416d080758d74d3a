/*
 * Multiplies a bound number by the factor passed as the converter parameter, for example to size
 * an element as a fraction of another value. Conversion runs one way only, and every markup use
 * shares a single lazily created instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace BelviLix.Plugins.UI.Converters
{
    public class PercentageConverter : MarkupExtension, IValueConverter
    {
        private static PercentageConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Scales by the parameter, e.g. 800 and "0.25" give 200. Strings are parsed with the
            // binding culture.
            return System.Convert.ToDouble(value, culture) * System.Convert.ToDouble(parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The converter is created on the first call and returned again on every later one.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new PercentageConverter());
        }
    }
}
