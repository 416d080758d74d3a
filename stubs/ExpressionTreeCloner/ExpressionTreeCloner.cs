// Stand-in for the expression-tree cloner class that the models' Utils.DeepClone calls (an
// outside library's class, not in the repository and not served by the package registry). It
// hands the work on to the DeepCloner package, which copies every field, deeply.
using Force.DeepCloner;

namespace BelviLix.Plugins
{
    public static class ExpressionTreeCloner
    {
        /// <summary>
        /// A deep copy of obj made field by field, private fields included.
        /// </summary>
        public static T DeepFieldClone<T>(T obj)
        {
            return obj.DeepClone();
        }
    }
}
