/*
 * Marks a property for capture by VMState. IsNested, false by default, means the property holds a
 * child view model whose own marked properties are captured recursively.
 */
namespace BrivoLin.ViewModels.Utils
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class RestorablePropertyAttribute: Attribute
    {
        #region Public Interface

        #region Ctors.
        public RestorablePropertyAttribute()
        {
            IsNested = false;
        }

        public RestorablePropertyAttribute(bool isNested)
        {
            IsNested = isNested;
        }
        #endregion

        public bool IsNested { get; set; }
        #endregion
    }
}
