/*
 * Imports StrCmpLogicalW from shlwapi, which compares strings with runs of digits taken as
 * numbers, so "file2" sorts before "file10".
 */
using System.Runtime.InteropServices;
using System.Security;

namespace BrivoLin
{
    namespace Utils
    {
        [SuppressUnmanagedCodeSecurity]
        public static class SafeNativeMethods
        {
            [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
            public static extern int StrCmpLogicalW(string psz1, string psz2);
        }
    }
}
