/*
 * Flat request payload serialized under a serviceReqData root, with one child element per
 * property: most hold integer selection codes, and five hold decimal quantities. No logic lives
 * here, so readers and writers depend only on the element names below. XmlSerializer matches those
 * names case-sensitively, so they must stay exactly as written. Every field is a value type with
 * no Specified or ShouldSerialize member, so each is always written, as 0 when unset.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Shunt
{
    [XmlRoot("serviceReqData")]
    public class ServiceReqData
    {
        /// <summary>
        /// The only property whose element name differs from the property name; in XML it appears
        /// as Shunt.
        /// </summary>
        [XmlElement("Shunt")]
        public int ShuntType { get; set; }
        [XmlElement("Kopplingsmodell")]
        public int Kopplingsmodell { get; set; }
        [XmlElement("VarishuntModell")]
        public int VarishuntModell { get; set; }
        [XmlElement("Stryventil")]
        public int Stryventil { get; set; }
        [XmlElement("Koppel")]
        public int Koppel { get; set; }
        [XmlElement("Material")]
        public int Material { get; set; }
        [XmlElement("InjusteringsvntilPrim")]
        public int InjusteringsvntilPrim { get; set; }
        [XmlElement("Injusteringsvntilsek")]
        public int Injusteringsvntilsek { get; set; }
        [XmlElement("Isolering")]
        public int Isolering { get; set; }
        [XmlElement("Berakningstemperatur")]
        public int Berakningstemperatur { get; set; }
        /// <summary>
        /// First of the five decimal fields, which keep fractional values; the integer fields
        /// round-trip whole numbers only.
        /// </summary>
        [XmlElement("MaxVattenhastighet")]
        public decimal MaxVattenhastighet { get; set; }
        [XmlElement("PrimartFlode")]
        public decimal PrimartFlode { get; set; }
        [XmlElement("SekundartFlode")]
        public decimal SekundartFlode { get; set; }
        [XmlElement("PrimartTryckfall")]
        public decimal PrimartTryckfall { get; set; }
        [XmlElement("SekundartTryckfall")]
        public decimal SekundartTryckfall { get; set; }
        [XmlElement("Frysskydd")]
        public int Frysskydd { get; set; }
        [XmlElement("GlykolSort")]
        public int GlykolSort { get; set; }
        [XmlElement("Koncentration")]
        public int Koncentration { get; set; }
        [XmlElement("Temperatur")]
        public int Temperatur { get; set; }
        [XmlElement("Fabrikat")]
        public int Fabrikat { get; set; }
        [XmlElement("Spanning")]
        public int Spanning { get; set; }
        [XmlElement("Arbetssatt")]
        public int Arbetssatt { get; set; }
        [XmlElement("Styrning")]
        public int Styrning { get; set; }
        [XmlElement("Vattenflode")]
        public int Vattenflode { get; set; }
        [XmlElement("Tryck")]
        public int Tryck { get; set; }
        [XmlElement("Kostnad")]
        public int Kostnad { get; set; }
    }
}
