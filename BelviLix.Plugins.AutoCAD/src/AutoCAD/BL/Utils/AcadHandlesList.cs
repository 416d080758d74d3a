using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BelviLix.Plugins.AutoCAD.BL.Utils
{
    /// <summary>
    /// Drawing handles (hexadecimal text), kept in order and written space-separated, as the host
    /// plug-in takes part lists.
    /// </summary>
    public class AcadHandlesList
    {
        private readonly List<string> handles = new List<string>();

        public AcadHandlesList()
        {
        }

        public AcadHandlesList(string spaceSeparatedHandles)
        {
            if (!string.IsNullOrEmpty(spaceSeparatedHandles))
            {
                handles.AddRange(spaceSeparatedHandles.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries));
            }
        }

        public void Add(string handle)
        {
            handles.Add(handle);
        }

        public List<string> GetHandlesList()
        {
            return handles.ToList();
        }

        public string GetAcadHandlesString()
        {
            return string.Join(" ", handles);
        }

        /// <summary>
        /// True for a handle of a drawing object: hexadecimal digits giving a value above zero.
        /// </summary>
        public static bool IsRealAcadHandle(string handle)
        {
            return !string.IsNullOrEmpty(handle)
                && long.TryParse(handle, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out long value)
                && value > 0;
        }
    }
}
