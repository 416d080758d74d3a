/*
 * A list of ModelProperty with typed get and set by id. Values are stored as invariant text and
 * converted on each access through ModelProperty. The setters create a missing entry, so the list
 * grows on first write.
 */
using System.Collections.Generic;

namespace BelviLix.Plugins.Models.AHU
{
    public class ModelProperties : List<ModelProperty>
    {
        #region Public methods

        public bool HasProperty(string id)
        {
            return Exists(p => p.ID == id);
        }

        /// <summary>
        /// With duplicate ids, Find returns the first entry, and every getter and setter here acts
        /// on that one.
        /// </summary>
        public ModelProperty GetProperty(string id)
        {
            return Find(p => p.ID == id);
        }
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
        /// <summary>
        /// Creates a missing entry with an empty description and unit and visibility "false". An
        /// existing entry keeps its metadata, and only its value changes.
        /// </summary>
        public void SetPropertyValue<T>(string id, T val)
        {
            ModelProperty property = GetProperty(id);
            if (property == null)
            {
                property = new ModelProperty(id, string.Empty, string.Empty, string.Empty, "false");
                Add(property);
            }
            property.SetValue(val);
        }

        /// <summary>
        /// description and unit are used only when the entry is created; for an existing entry they
        /// are ignored.
        /// </summary>
        public void SetPropertyValue<T>(string id, T val, string description, string unit)
        {
            ModelProperty property = GetProperty(id);
            if (property == null)
            {
                property = new ModelProperty(id, description, string.Empty, unit, "false");
                Add(property);
            }
            property.SetValue(val);
        }

        /// <summary>
        /// visibility, like description and unit, only takes effect when the entry is created.
        /// </summary>
        public void SetPropertyValue<T>(string id, T val, string description, string unit, string visibility)
        {
            ModelProperty property = GetProperty(id);
            if (property == null)
            {
                property = new ModelProperty(id, description, string.Empty, unit, visibility);
                Add(property);
            }
            property.SetValue(val);
        }
        /// <summary>
        /// A missing id returns default(T), e.g. 0 for double or null for string.
        /// </summary>
        public T GetPropertyValue<T>(string id)
        {
            ModelProperty model_property = GetProperty(id);
            if (null != model_property)
            {
                return model_property.GetValue<T>();
            }

            new System.ApplicationException(string.Format("GetPropertyValue: Property with id={0} do not exist", id));

            return default(T);
        }

        /// <summary>
        /// default_value is used only when the id is missing. For a present entry the stored text
        /// is converted, even if it is empty.
        /// </summary>
        public T GetPropertyValue<T>(string id, T default_value)
        {
            ModelProperty model_property = GetProperty(id);
            if (null != model_property)
            {
                return model_property.GetValue<T>();
            }

            return default_value;
        }

        #endregion
    }
}
