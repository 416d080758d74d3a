/*
 * Program version range for one online file entry; UpdateCompare.VersionMatch reads these strings
 * as "major.minor".
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
    public class ProgramVersion
    {
        public string ProgramName { get; set; }
        public string ProgramMinVersion { get; set; }
        public string ProgramMaxVersion { get; set; }
    }
}
