/*
 * A ModelProperty that carries a document: Type is written as the "documenttype" attribute,
 * holding PDF or URL, and Content as element text, with binary content stored as Base64. FileName
 * is not serialized.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.AHU
{
    [DataContract]
    public class DocumentProperty : ModelProperty
    {
        #region Constructors

        public const string PDF = "pdf";
        public const string URL = "url";

        public DocumentProperty()
        {
            InitializeProperties();
        }

        /// <summary>
        /// Sets an empty ID and visibility "true". Type is used as given and is not defaulted to
        /// PDF.
        /// </summary>
        public DocumentProperty(string description, string documenttype, string content) :
            base(string.Empty, description, string.Empty, string.Empty, "true")
        {
            Type = documenttype;
            Content = content;
        }

        /// <summary>
        /// Content becomes Base64 text, e.g. bytes {1, 2, 3} become "AQID".
        /// </summary>
        public DocumentProperty(string description, string documenttype, byte[] content) :
            base(string.Empty, description, string.Empty, string.Empty, "true")
        {
            Type = documenttype;
            Content = Convert.ToBase64String(content);
        }

        #endregion

        #region Model

        [DataMember(Name = "documenttype", IsRequired = false)]
        [XmlAttribute("documenttype")]
        public string Type { get; set; }

        [DataMember]
        [XmlText()]
        public string Content { get; set; }

        [XmlIgnore]
        public string FileName { get; set; }

        #endregion

        #region Private methods

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        /// <summary>
        /// Reached by parameterless construction and by deserialization, so a document read without
        /// a documenttype attribute is pdf.
        /// </summary>
        private void InitializeProperties()
        {
            Type = PDF;
        }
        #endregion
    }
}
