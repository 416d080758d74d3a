/*
 * Program identifiers and host names. UpdateCompare.CompareUpdates tests SelectedProgram against
 * the first two to choose the remote list and comparison path.
 */
namespace BelviLix.PluginManager.PluginManagerLib.Constants
{
    public class ProgramName
    {
        public const string BelviLixForAutoCAD = "mcaca";
        public const string BelviLixForRevit = "mcrev";
        public const string AutoCAD = "AutoCAD";
        public const string Revit = "Revit";
    }
}
