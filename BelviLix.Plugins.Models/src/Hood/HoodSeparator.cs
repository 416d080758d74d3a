/*
 * Holds a hood separator's type and count from XML, keeping the type only when it is one of five
 * accepted codes.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Hood
{
    public class HoodSeparator
    {
        private string separatorType;

        [XmlElementAttribute("type")]
        public string SeparatorType
        {
            get { return this.separatorType; }
            set
            {
                if(value == "FT" || value == "FP" || value == "FK" || value == "FUV" || value == "FS")
                {
                    this.separatorType = value;
                }
                else
                {
                    // Any other value, including null, blanks the type and resets Number to 0.
                    this.separatorType = string.Empty;
                    this.Number = 0;
                }
            }
        }

        [XmlElementAttribute("number")]
        public int Number { get; set; }
    }
}
