/*
 * Abstract base with no members beyond a protected parameterless constructor.
 */
namespace BelviLix.Plugins.UI
{
    public abstract class DIMSwConnectionModule
    {
        protected DIMSwConnectionModule()
        {
        }
    }
}
