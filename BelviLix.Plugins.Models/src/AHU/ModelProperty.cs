/*
 * A named value with description, unit and visibility, all kept as strings so one type can serve
 * every value type. SetValue and GetValue convert through the TypeDescriptor converter for T using
 * invariant culture. Both serializers use the short names id, d, v, u and visibility, so renaming
 * them breaks existing data.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    [DataContract]
    public class ModelProperty
    {
        #region Constructors

        public ModelProperty()
        {
            InitializeProperties();
        }

        /// <summary>
        /// Sets all five fields as given, without the empty-string defaults, so null arguments stay
        /// null.
        /// </summary>
        public ModelProperty(string id, string description, string value, string unit, string visibility)
        {
            ID = id;
            Description = description;
            Value = value;
            Unit = unit;
            Visibility = visibility;
        }

        #endregion

        #region Model

        [DataMember(Name = "id", IsRequired = false)]
        [XmlAttribute("id")]
        public string ID { get; set; }

        [DataMember(Name = "d", IsRequired = false)]
        [XmlAttribute("d")]
        public string Description { get; set; }

        [DataMember(Name = "v", IsRequired = false)]
        [XmlAttribute("v")]
        public string Value { get; set; }

        [DataMember(Name = "u", IsRequired = false)]
        [XmlAttribute("u")]
        public string Unit { get; set; }

        /// <summary>
        /// Holds "true" or "false" as text. GetVisibility in the list classes compares it
        /// case-insensitively.
        /// </summary>
        [DataMember(Name = "visibility", IsRequired = false)]
        [XmlAttribute("visibility")]
        public string Visibility { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Example: SetValue(1.5) stores "1.5" under any culture, and SetValue(true) stores "True".
        /// </summary>
        public void SetValue<T>(T val)
        {
            TypeConverter type_converter = TypeDescriptor.GetConverter(typeof(T));
            if (null != type_converter)
            {
                // For some reason ToString method does not do all decimal numbers
                Value = type_converter.ConvertToInvariantString(val);
            }
        }

        public T GetValue<T>()
        {
            return GetValue<T>(default(T));
        }

        /// <summary>
        /// When a converter exists, default_value is replaced by the converted Value. Text the
        /// converter cannot parse makes this throw instead of returning the default.
        /// </summary>
        public T GetValue<T>(T default_value)
        {
            T t = default_value;
            TypeConverter type_converter = TypeDescriptor.GetConverter(typeof(T));
            if (null != type_converter)
            {
                t = (T)type_converter.ConvertFromInvariantString(Value);
            }
            return t;
        }

        #endregion

        #region Private methods

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        /// <summary>
        /// Used by the parameterless constructor and before DataContract deserialization, so absent
        /// attributes read as empty strings and visibility as "false".
        /// </summary>
        private void InitializeProperties()
        {
            ID = string.Empty;
            Description = string.Empty;
            Value = string.Empty;
            Unit = string.Empty;
            Visibility = "false";
        }
        #endregion
    }
}
