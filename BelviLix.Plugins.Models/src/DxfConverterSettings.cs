/*
 * Flags choosing which DXF entity kinds, such as inserts, 3D faces, splines, lines and circles,
 * get drawn.
 */
namespace BelviLix.Plugins.Models
{
    public class DxfConverterSettings
    {
        public bool DrawInserts { get; set; }
        public bool Draw3DFaces { get; set; }
        public bool DrawSplines { get; set; }
        public bool DrawLines { get; set; }
        public bool DrawCircles { get; set; }
    }
}
