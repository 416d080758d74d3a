/*
 * Formats values as culture-invariant, space-separated text and parses such text back into typed
 * lists. It also provides small generic helpers for clamping, lazily upcasting a list and
 * hex-encoding bytes. GetSpaceDelimeteredString calls NPVtoString for each element, so a 3D point
 * or vector contributes three numbers.
 */
namespace BelviLix.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Converters;
    using System.Windows.Media.Media3D;

    public class TypeConversion
    {
        /// <summary>
        /// Point3D and Vector3D become "X Y Z"; for example, Point3D(1.5, 2, -3) gives "1.5 2 -3".
        /// Double, float and decimal use the invariant culture, so the decimal separator is always
        /// a dot. Other types fall back to ToString, and a null reference reaching that branch
        /// throws.
        /// </summary>
        public static string NPVtoString<T>(T obj)
        {
            StringBuilder sb = new StringBuilder();
            if (obj is Point3D)
            {
                Point3D p = (Point3D)(Object)obj;
                sb.AppendFormat("{0} {1} {2}", p.X.ToString(CultureInfo.InvariantCulture), p.Y.ToString(CultureInfo.InvariantCulture), p.Z.ToString(CultureInfo.InvariantCulture));
            }
            else if (obj is Vector3D)
            {
                Vector3D v = (Vector3D)(Object)obj;
                sb.AppendFormat("{0} {1} {2}", v.X.ToString(CultureInfo.InvariantCulture), v.Y.ToString(CultureInfo.InvariantCulture), v.Z.ToString(CultureInfo.InvariantCulture));
            }
            else if (obj is Double)
            {
                sb.Append(((Double)(Object)obj).ToString(CultureInfo.InvariantCulture));
            }
            else if (obj is float)
            {
                sb.Append(((float)(Object)obj).ToString(CultureInfo.InvariantCulture));
            }
            else if (obj is Decimal)
            {
                sb.Append(((Decimal)(Object)obj).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                sb.Append(obj.ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// A separator is added only once the builder holds text, so a first element that formats
        /// to an empty string leaves no leading space. Two Point3D values give six numbers
        /// separated by single spaces.
        /// </summary>
        public static string GetSpaceDelimeteredString<T>(IEnumerable<T> vals)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var val in vals)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }

                sb.Append(NPVtoString<T>(val));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null or empty input gives an empty list. Splitting on single spaces means doubled spaces
        /// produce empty tokens, which numeric conversions reject. Convert.ChangeType without a
        /// format provider uses the current culture, while the formatters above write invariant
        /// text. For example, "1 2 3" as int gives [1, 2, 3].
        /// </summary>
        public static List<T> GetListFromSpaceDelimeteredString<T>(String vals) where T : IConvertible
        {
            List<T> retVal = new List<T>();
            if (!String.IsNullOrEmpty(vals))
            {
                var strVals = vals.Split(' ');
                for (int i = 0; i < strVals.Length; i++)
                {
                    retVal.Add((T)Convert.ChangeType(strVals[i], typeof(T)));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Clamp(15, 0, 10) returns 10 and Clamp(-2, 0, 10) returns 0. The min test runs first, so
        /// if min exceeds max a low value still returns min.
        /// </summary>
        public static T Clamp<T> (T value, T min, T max) where T:IComparable<T>
        {
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            else if (value.CompareTo(max) > 0)
            {
                return max;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// This is an iterator method: nothing runs until the result is enumerated, and items are
        /// read from lst at that time, so later changes to the list are seen.
        /// </summary>
        public static IEnumerable<I> ConvertCollectionToCollectionOf<T,I>(IList<T> lst) where T:I
        {
            foreach (var item in lst)
            {
                // T can always be cast to I, because T inherits from I.
                // It's preferred to use an explicit cast so your intent is clear to other 
                // developers and compilers, but this is not a requirement. 
                var convertedItem = (I)item;
                yield return convertedItem;
            }
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte with no separator: {0x0A, 0xFF} gives "0aff",
        /// and an empty array gives an empty string.
        /// </summary>
        public static string ByteArrayToHexString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }

    }
}
