using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;

namespace BrivoLin.Views.Utils
{
    /// <summary>
    /// Sequential layout matches the native structure that SetWindowPlacement and
    /// GetWindowPlacement marshal.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [Serializable]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    [Serializable]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    [Serializable]
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
    }

    public static class WindowPosition
    {
        /// <summary>
        /// UTF-8 is used both here and by the writer, so encoding and decoding match.
        /// </summary>
        private static Encoding encoding = new UTF8Encoding();
        private static XmlSerializer serializer = new XmlSerializer(typeof(WINDOWPLACEMENT));

        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;

        [DllImport("user32.dll", EntryPoint = "SetWindowPlacement")]
        private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// Sets the specified window's show state. String based data format (XML).
        /// </summary>
        /// <param name="windowHandle">The handle of the window to set placement to.</param>
        /// <param name="placementXml">The placement in XML format. 
        /// Retrieving a window's placement XML can be acheived by calling
        /// GetPosition before closing the Window.</param>
        public static void SetPosition(IntPtr windowHandle, string placementXml)
        {
            if (string.IsNullOrEmpty(placementXml))
            {
                return;
            }
            WINDOWPLACEMENT placement;
            var xmlBytes = encoding.GetBytes(placementXml);
            try
            {
                using (var memoryStream = new MemoryStream(xmlBytes))
                {
                    placement = (WINDOWPLACEMENT)serializer.Deserialize(memoryStream);
                }
                // length must hold the structure size for SetWindowPlacement; XML from elsewhere
                // may contain a different value.
                placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
                placement.flags = 0;
                // A window saved minimized is restored in its normal state rather than minimized.
                placement.showCmd = (placement.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.showCmd);
                SetWindowPlacement(windowHandle, ref placement);
            }
            catch (InvalidOperationException)
            {
                // Parsing placement XML failed. Fail silently.
            }
        }

        /// <summary>
        /// Retrieves the current window placement data (placement and position).
        /// String based data format (XML).
        /// </summary>
        /// <param name="windowHandle">The handle of the window to retrieve placement from.</param>
        /// <returns>The placement string in XML format.</returns>
        public static string GetPosition(IntPtr windowHandle)
        {
            WINDOWPLACEMENT placement;
            // The return value is ignored; on failure the zeroed placement is serialized.
            GetWindowPlacement(windowHandle, out placement);
            // Parse placement into XML (placemnt is value type, therefore no null check needed)
            using (var memoryStream = new MemoryStream())
            {
                using (var xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8))
                {
                    serializer.Serialize(xmlTextWriter, placement);
                    // The stream is read inside the writer's using block, after Serialize, so the
                    // bytes are taken before the writer is disposed.
                    byte[] xmlBytes = memoryStream.ToArray();
                    return encoding.GetString(xmlBytes);
                }
            }
        }
        #region Extension methods

        /// <summary>
        /// Sets the placement (size and position) of the specified window.
        /// </summary>
        /// <param name="window">The Window to set placement to.</param>
        /// <param name="placementXml">The placement string in XML format.</param>
        public static void SetPosition(this Window window, string placementXml)
        {
            // Only takes effect once the window has a handle; before SourceInitialized the handle
            // is zero.
            WindowPosition.SetPosition(new WindowInteropHelper(window).Handle, placementXml);
        }

        /// <summary>
        /// Retrieves the current window placement (size and position). String based data format (XML).
        /// </summary>
        /// <param name="window">The Window to retrieve placement from.</param>
        /// <returns>The placement string in XML format.</returns>
        public static string GetPosition(this Window window)
        {
            return WindowPosition.GetPosition(new WindowInteropHelper(window).Handle);
        }
        #endregion
    }
}
