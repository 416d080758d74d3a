/*
 * Base for the model types, holding ID, name, product code and a ModelProperties list. ID,
 * ProductCode and Properties are set to empty values by both constructors and, through
 * OnDeserializing, before DataContract deserialization fills members. Name and ModelParameters
 * start as null.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    [DataContract]
    public class BaseModel
    {
        #region Constructors

        public BaseModel()
        {
            InitializeProperties();
        }

        public BaseModel(string id) : this()
        {
            InitializeProperties();
            ID = id;
        }

        #endregion

        #region Model

        [DataMember]
        public string ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ModelParameters { get; set; }

        /// <summary>
        /// Both serializers store this list as "prop", so renaming it breaks reading existing data.
        /// </summary>
        [DataMember(Name = "prop")]
        [XmlElement("prop")]
        public ModelProperties Properties { get; set; }

        [DataMember(Name = "ProductCode")]
        [XmlElement("ProductCode")]
        public string ProductCode { get; set; }

        #endregion

        #region Private methods

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            ID = string.Empty;
            ProductCode = string.Empty;
            Properties = new ModelProperties();
        }
        #endregion
    }
}
