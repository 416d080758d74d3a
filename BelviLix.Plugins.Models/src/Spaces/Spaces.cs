/*
 * A list of Space serialized under a spaces root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;
using ModelConverter;

namespace BelviLix.Plugins.Models.Spaces
{    
    [XmlRoot("spaces")]
    public class Spaces : List<Space> { }    

}
