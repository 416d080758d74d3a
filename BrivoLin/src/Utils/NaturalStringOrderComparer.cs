/*
 * Routes one comparison, SafeNativeMethods.StrCmpLogicalW, through a static helper and both
 * comparer interfaces, so all three order strings alike.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrivoLin.Utils
{
    public sealed class NaturalStringOrderComparer : IComparer<string>, IComparer
    {
        public static int CompareNatural(string a, string b)
        {
            return SafeNativeMethods.StrCmpLogicalW(a, b);
        }

        public int Compare(string a, string b)
        {
            return SafeNativeMethods.StrCmpLogicalW(a, b);
        }

        /// <summary>
        /// Objects are compared by their ToString text.
        /// </summary>
        public int Compare(object a, object b)
        {
            return SafeNativeMethods.StrCmpLogicalW(a.ToString(), b.ToString());
        }
    }
}
