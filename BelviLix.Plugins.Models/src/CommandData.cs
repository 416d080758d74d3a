/*
 * Describes a command button that cannot be changed after construction: the method to run, the
 * panel it belongs to, its texts, its enabled state and three images. The constructor converts
 * each GDI+ Bitmap into a WPF ImageSource through ToImageSource, so the WPF image properties are
 * ready as soon as the object is created.
 */
namespace BelviLix.Plugins.Models
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using System.Windows.Media;

    public class CommandData
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Tooltip { get; private set; }
        public ImageSource LargeImage { get; private set; }
        public ImageSource SmallImage { get; private set; }
        public ImageSource TooltipImage { get; private set; }
        public string MethodName { get; private set; }
        public string PanelName { get; private set; }
        public bool IsEnabled { get; private set; }

        public CommandData(string method, string panel, string name, string description, string tooltip, System.Drawing.Bitmap largeImage, System.Drawing.Bitmap smallImage, System.Drawing.Bitmap tooltipImage, bool isButtonEnabled = true)
        {
            MethodName = method;
            PanelName = panel;
            Name = name;
            Description = description;
            Tooltip = tooltip;
            LargeImage = ToImageSource(largeImage);
            SmallImage = ToImageSource(smallImage);
            TooltipImage = ToImageSource(tooltipImage);
            IsEnabled = isButtonEnabled;
        }

        /// <summary>
        /// GetHbitmap creates a GDI bitmap handle owned by the caller.
        /// CreateBitmapSourceFromHBitmap copies its pixels, after which DeleteObject frees the
        /// handle; skipping the delete would leak one GDI handle per image. A null bitmap gives a
        /// null image.
        /// </summary>
        private System.Windows.Media.ImageSource ToImageSource(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                return null;

            IntPtr bmpPt = bitmap.GetHbitmap();
            ImageSource imageSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bmpPt, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            if (!DeleteObject(bmpPt))
            {
                // Win32Exception with no arguments reads the last Win32 error, which SetLastError
                // = true on the import preserves.
                throw new Win32Exception();
            }
            return imageSource;
        }

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr handleForObject);

    }
}
