/*
 * One boundary segment of a space: a type label plus start and end points written as sp and ep
 * elements.
 */
using System;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Spaces
{
    public class SpaceCurve
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlElement("sp")]
        public Point3D StartPoint { get; set; }

        [XmlElement("ep")]
        public Point3D EndPoint { get; set; }
    }
}
