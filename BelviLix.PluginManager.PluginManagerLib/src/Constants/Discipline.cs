/*
 * Ten discipline names. Utility.AllDisciplines returns all of them in this order.
 * UpdateCompare.DisciplineMatch compares them by exact, case-sensitive string equality against the
 * disciplines listed for each online file, so changing a value breaks matching against existing
 * update lists.
 */
namespace BelviLix.PluginManager.PluginManagerLib.Constants
{
    public static class Discipline
    {
        public const string Ventilation = "Ventilation";
        public const string HeatingAndPiping = "HeatingAndPiping";
        public const string Sprinklers = "Sprinklers";
        public const string Sewerage = "Sewerage";
        public const string Electrical = "Electrical";
        public const string TeleData = "TeleData";
        public const string BuildingAutomation = "BuildingAutomation";
        public const string Room = "Room";
        public const string SystemDesigner = "SystemDesigner";
        public const string CircuitDesigner = "CircuitDesigner";
    }
}
