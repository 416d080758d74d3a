/*
 * Root object that XmlSerializer fills with the packages of a remote list.
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
    public class InstallPackArray
    {
        public InstallPack[] products { get; set; }
    }
}
