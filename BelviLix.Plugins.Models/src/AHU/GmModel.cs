/*
 * Holds a binary model as Base64 text together with a node count computed from its byte length.
 * XmlSerializer writes it as element text with an "nNodes" attribute.
 */
using System;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.AHU
{   
    public class GmModel
    {
        #region Constructors

        public GmModel()
        { }

        public GmModel(byte[] content)
        {
            SetGmModel(content);
        }
        #endregion

        #region Fields
        private const Int32 GmNodeSize = 28;
        #endregion

        #region Model

        [XmlText()]
        public String Model { get; set; }

        [XmlAttribute("nNodes")]
        public int nNodes { get; set; }

        #endregion

        #region Methods

        public void SetGmModel(byte[] content)
        {
            string gm_model_str = System.Convert.ToBase64String(content);
            Model = gm_model_str;
            // Integer division drops a partial node, so 60 bytes give 2.
            nNodes = content.Length / GmNodeSize;
        }

        public void SetGmModel(string content)
        {
            // Decoded only to measure its length. Invalid Base64 throws FormatException before
            // Model or nNodes change.
            byte[] gm_model = System.Convert.FromBase64String(content);
            Model = content;
            nNodes = gm_model.Length / GmNodeSize;
        }
        #endregion
    }

}
