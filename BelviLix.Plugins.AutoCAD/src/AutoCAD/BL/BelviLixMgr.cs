using System.Collections.Generic;
using System.Windows;
using BelviLix.Plugins.AutoCAD.BL.Utils;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins.AutoCAD.BL
{
    /// <summary>
    /// Reads the data of BelviLix parts picked in the drawing.
    /// </summary>
    public static class BelviLixMgr
    {
        /// <summary>
        /// The handle of the one object the user picks, or null when nothing is picked.
        /// </summary>
        public static string SelectPart(string prompt)
        {
            SelectObjectsRetVal retVal = SelectObjectsRetVal.Cancelled;
            List<string> handles = ACADUtils.SelectObjects(prompt, ref retVal, true).GetHandlesList();
            return retVal == SelectObjectsRetVal.OK && handles.Count > 0 ? handles[0] : null;
        }

        /// <summary>
        /// Asks the user to pick a duct or bend: its shape, the size of its first connection,
        /// its sizing airflow and sound. Nothing picked (Esc) gives empty data, so the caller
        /// goes on without it; a pick that is not a BelviLix part is reported and also gives
        /// empty data.
        /// </summary>
        public static DuctData ReadDuctData(string applicationName, string prompt)
        {
            var ductData = new DuctData { Sounds_dB = string.Empty };
            string handle = SelectPart(prompt);
            if (handle == null)
            {
                return ductData;
            }

            MagiComUtils magiComUtils = MagiComUtils.GetMagiComUtilsInstance();
            if (string.IsNullOrEmpty(magiComUtils.GetPartAttribute<string>(handle, "/Part/Type/Define")))
            {
                MessageBox.Show("The selected object is not a duct or a bend.", applicationName);
                return ductData;
            }

            // Shape 0 is round and has a diameter; 1 is rectangular and has a width and height.
            ductData.DuctType = magiComUtils.GetPartAttribute<int>(handle, "/Part/Shape/ID");
            if (ductData.DuctType == 0)
            {
                ductData.Diameter_mm = magiComUtils.GetPartAttribute<double>(handle, "/part/connection[0]/ductsize/diameter");
            }
            else
            {
                ductData.Width_mm = magiComUtils.GetPartAttribute<double>(handle, "/part/connection[0]/ductsize/width");
                ductData.Height__mm = magiComUtils.GetPartAttribute<double>(handle, "/part/connection[0]/ductsize/height");
            }
            ductData.AirFlow_ls = magiComUtils.GetPartAttribute<double>(handle, "/Part/Qv_SizingFlow/ls");
            ductData.Sounds_dB = magiComUtils.GetPartAttribute<string>(handle, "/Part/Sound", string.Empty);
            return ductData;
        }
    }
}
