/*
 * Carries one plugin's identifying details and the triggering action across the COM boundary, laid
 * out sequentially with each string marshaled as a BSTR.
 */
using System.Runtime.InteropServices;

namespace JalvoTor
{
    // Struct for important plugin info
    [StructLayout(LayoutKind.Sequential)]
    [ComVisible(true)]
    [Guid("56CBE0F0-D450-4326-8433-A576AF8CC196")]
    public struct PluginStats
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string PluginName;

        [MarshalAs(UnmanagedType.BStr)]
        public string PluginVersion;

        [MarshalAs(UnmanagedType.BStr)]
        public string ManufacturerName;

        [MarshalAs(UnmanagedType.BStr)]
        public string ProductCode;

        [MarshalAs(UnmanagedType.BStr)]
        public string VariantCode;

        [MarshalAs(UnmanagedType.BStr)]
        public string Platform;

        [MarshalAs(UnmanagedType.BStr)]
        public string PlatformVersion;

        /// <summary>
        /// With no MarshalAs, the enum crosses as its integer value, e.g. Replace_update as 2.
        /// </summary>
        public Action Action;
    }   // struct PluginStats
}   // namespace JalvoTor
