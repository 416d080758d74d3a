/*
 * Callback contract for reporting download progress as one running long count.
 */
namespace BelviLix.PluginManager.PluginManagerLib
{
    public interface IDownloadProgressListener
    {
        void CurrentProgressStatus(long downloaded);
    }
}
