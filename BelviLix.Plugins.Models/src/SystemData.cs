/*
 * Describes one system: its type, airflow in l/s, pressure drop in Pa and ID.
 */
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models
{
    public class SystemData
    {
        public MagiDefines.EWA_SystemType SystemType { get; set; }
        public double AirFlow_ls { get; set; }
        public double PressureDrop_pa { get; set; }
        public string SystemID { get; set; }
    }
}
