/*
 * A list of Shunt serialized under a shunts root, each item as a shunt element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    [XmlRoot("shunts")]
    public class Shunts : List<Shunt>
    {
    }
}
