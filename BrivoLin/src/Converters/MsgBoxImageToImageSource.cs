/*
 * Turns a MessageBoxImage value into a WPF ImageSource showing the matching Windows system icon.
 * None and any value outside the handled cases give DependencyProperty.UnsetValue, so the binding
 * falls back to its fallback value, and only the forward direction is supported.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using ValueConverter = System.Windows.Data.IValueConverter;
using ConverterCulture = System.Globalization.CultureInfo;

namespace BrivoLin.Converters
{
    [ValueConversion(typeof(System.Drawing.Image), typeof(ImageSource))]
    public class MsgBoxImageToImageSource : ValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            ConverterCulture culture)
        {
            // A null value throws when it is unboxed here.
            MessageBoxImage img = (MessageBoxImage)value;
            System.Drawing.Icon icon;

            // MessageBoxImage names share values (Information with Asterisk, Warning with
            // Exclamation, Error and Stop with Hand), so those names land in the same cases.
            switch (img)
            {
                case MessageBoxImage.Asterisk:
                    icon = System.Drawing.SystemIcons.Asterisk;
                    break;
                case MessageBoxImage.Exclamation:
                    icon = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxImage.Hand:
                    icon = System.Drawing.SystemIcons.Hand;
                    break;
                case MessageBoxImage.None:
                    return DependencyProperty.UnsetValue;
                case MessageBoxImage.Question:
                    icon = System.Drawing.SystemIcons.Question;
                    break;
                default:
                    return DependencyProperty.UnsetValue;
            } // switch

            // Int32Rect.Empty takes the whole icon, and empty size options keep its native size.
            ImageSource iconImage = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            if (iconImage == null)
                return DependencyProperty.UnsetValue;

            return iconImage;
        } // Convert

        public object ConvertBack(object value, Type targetType, object parameter,
            ConverterCulture culture)
        {
            throw new NotImplementedException("Reversed conversion not supported.");
        } // ConvertBack
    }
}
