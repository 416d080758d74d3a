/*
 * Turns a bound flag into a column width: true gives 100 and false gives 0. It hands out one
 * shared instance when used as a markup extension.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace BelviLix.Plugins.UI.Converters
{
    public class BooleanToWidthConverter : MarkupExtension, IValueConverter
    {
        private static BooleanToWidthConverter _instance;

        private const double Column_Width = 100;
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or UnsetValue, as before a binding resolves, keeps the column at full width
            // instead of hiding it.
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                bool visibilityBool = (bool) value;
                return visibilityBool ? Column_Width : 0;
            }

            return Column_Width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _instance ?? (_instance = new BooleanToWidthConverter());
        }
    }
}
