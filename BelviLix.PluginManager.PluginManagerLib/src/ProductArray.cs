/*
 * Root object that XmlSerializer fills with the FileUpdate entries of a remote list.
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
	public class ProductArray
	{
		public FileUpdate[] products { get; set; }
	}
}
