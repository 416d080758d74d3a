/*
 * A list of DocumentProperty with lookups by id. Duplicate ids are allowed, and lookups use the
 * first match.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.Plugins.Models.AHU
{
    public class DocumentProperties : List<DocumentProperty>
    {
        #region Public methods

        public bool HasProperty(string id)
        {
            return Exists(p => p.ID == id);
        }

        public DocumentProperty GetProperty(string id)
        {
            return Find(p => p.ID == id);
        }

        /// <summary>
        /// A missing id gives false. Otherwise the result is true only if Visibility reads "true"
        /// in any letter case.
        /// </summary>
        public bool GetVisibility(string id)
        {
            bool isVisible = Exists(p => p.ID == id);
            if (isVisible)
            {
                if (this.GetProperty(id).Visibility.ToLower() == "true")
                {
                    isVisible = true;
                }
                else
                {
                    isVisible = false;
                }
            }
            return isVisible;
        }
        #endregion
    }
}
