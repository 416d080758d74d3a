/*
 * Air device model for a silencer, with a silencer root element, adding a user code stored as
 * user_code.
 */
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot(ElementName = "silencer", IsNullable = true)]
    [System.Serializable]
    public class Silencer : AirDevice
    {
        [XmlElement("user_code")]
        public string UserCode { get; set; }
    }
}
