/*
 * General helpers: two deep-copy routes, a per-application folder under the user's temp directory,
 * and a lazy search of a WPF visual tree for elements of a given type.
 */
namespace BelviLix.Plugins
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;

    public class Utils
    {
        /// <summary>
        /// The values are 1, 2, 4 and 8, so NONE is not zero and COOLING | HEATING (6) is a
        /// different value from BOTH (8).
        /// </summary>
        [Flags]
        public enum PipeSystemType { NONE = 1, COOLING = 2, HEATING = 4, BOTH = 8 };

        /// <summary>
        /// Round-trips obj through BinaryFormatter in memory, so every type in the object graph
        /// must be serializable.
        /// </summary>
        public static T DeepCloneSlow<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }

        public static T DeepClone<T>(T obj)
        {
            // Rejects null before handing the object to ExpressionTreeCloner.
            if (obj == null)
                throw new Exception("Cannot copy null object");

            return ExpressionTreeCloner.DeepFieldClone(obj);
        }

        /// <summary>
        /// GetTempPath ends with a separator, so temp path C:\Temp\ and name App give C:\Temp\App\.
        /// Any failure creating the folder returns string.Empty instead of throwing.
        /// </summary>
        public static string GetApplicationTempPath(string applicationName)
        {
            String tempPath = System.IO.Path.GetTempPath() + applicationName;
            try
            {
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return tempPath + "\\";
        }


        /// <summary>
        /// The walk is depth-first and pre-order: a matching child is yielded before its own
        /// descendants. A null root yields nothing, and the walk runs only as the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(System.Windows.DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
