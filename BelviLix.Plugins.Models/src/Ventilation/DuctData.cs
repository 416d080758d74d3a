/*
 * Duct size, airflow in l/s, sound text and type code, without any XML mapping.
 */
namespace BelviLix.Plugins.Models.Ventilation
{
    public class DuctData
    {
        public double Width_mm { get; set; }
        public double Height__mm { get; set; }
        public double Diameter_mm { get; set; }
        public double AirFlow_ls { get; set; }
        public string Sounds_dB { get; set; }
        public int DuctType { get; set; }
    }
}
