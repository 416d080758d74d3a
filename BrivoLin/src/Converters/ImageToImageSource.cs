/*
 * Turns a System.Drawing.Image into a frozen WPF BitmapImage by encoding it as PNG in memory and
 * decoding that; ConvertBack always throws.
 */
using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValueConverter = System.Windows.Data.IValueConverter;
using ConverterCulture = System.Globalization.CultureInfo;

namespace BrivoLin.Converters
{
    /// <summary>
    /// Converts a System.Drawing.Image into a WPF image source; anything else gives null.
    /// </summary>
    [ValueConversion(typeof(System.Drawing.Image), typeof(ImageSource))]
    public class ImageToImageSource : ValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            ConverterCulture culture)
        {
            if (!(value is System.Drawing.Image image))
                return null;

            var bitmap = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Saving leaves the position at the end; rewind so decoding starts at the first
                // byte.
                stream.Position = 0;
                bitmap.BeginInit();
                // OnLoad decodes everything during EndInit, so the bitmap still works after the
                // using block disposes the stream.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
            }
            // Once frozen, the bitmap is read-only and can be used across threads.
            bitmap.Freeze();
            return bitmap;
        } // Convert

        public object ConvertBack(object value, Type targetType, object parameter,
            ConverterCulture culture)
        {
            throw new NotImplementedException("Reversed conversion not supported.");
        } // ConvertBack
    }
}
