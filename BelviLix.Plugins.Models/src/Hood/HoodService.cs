/*
 * Abstract hook that inserts a Hood and returns a string result.
 */
namespace BelviLix.Plugins.Models.Hood
{
    public abstract class HoodService
    {
        public abstract string InsertHood(Hood hood);
    }
}
