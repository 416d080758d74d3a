/*
 * Describes one device to import or export, with its identity, file locations, dimensions and
 * customer data, plus virtual Install, GetPlatform and GetPlatformVersion members that return
 * false or empty unless a subtype overrides them. GetKnownTypes feeds both the KnownType attribute
 * and DeviceProject's list. InitializeProperties runs from both constructors and before
 * data-contract deserialization, so Properties and CustomerData are never null and UserCode starts
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.AHU;

namespace BelviLix.Plugins.Models.Device
{
    /// <summary>
    /// Represents a device.
    /// </summary>
    [DataContract(Name = "Device")]
    [XmlType("Device")]
    [KnownType("GetKnownTypes")]
    public class PluginDevice : BaseModel
    {
        public PluginDevice()
        {
            this.InitializeProperties();
        }

        public PluginDevice(string id) : base(id)
        {
            this.InitializeProperties();
        }

        /// <summary>
        /// Because the class has DataContract, only DataMember properties take part in
        /// data-contract serialization; the XmlSerializer also writes the other public read/write
        /// ones.
        /// </summary>
        [DataMember]
        public string SystemID { get; set; }

        public string FamilyKey { get; set; }

        public string UserCode { get; set; }

        public string ClassName { get; set; }

        [XmlElement("QPD")]
        public string DatabaseFileName { get; set; }

        public string DictionaryFileName
        {
            get
            {
                // Uses DatabaseFileName's folder with a fixed file name. For example,
                // "C:\Data\a.qpd" gives "C:\Data\Magiqpd.ddq", while a null name or a bare file
                // name gives just "Magiqpd.ddq".
                return Path.Combine(Path.GetDirectoryName(this.DatabaseFileName) ?? string.Empty, "Magiqpd.ddq");
            }
            // ReSharper disable once ValueParameterNotUsed - this is required for xml serialization
            set {}
        }

        /// <summary>
        /// Not written to XML; DeviceProject.ConvertXmlToProject sets it after loading.
        /// </summary>
        [XmlIgnore]
        public CustomerData CustomerData { get; set; }

        /// <summary>
        /// The part type the host plug-in shows for the device.
        /// </summary>
        public string MagiPartType { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public double Diameter { get; set; }

        [XmlIgnore]
        public object ReplacableElement { get; set; }

        public static List<Type> GetKnownTypes()
        {
            return new List<Type>
            {
                typeof(PluginDevice),
                typeof(AhuConnection),
                typeof(DocumentProperty)
            };
        }

        public virtual bool Install()
        {
            new ApplicationException("Not implemented");
            return false;
        }

        public virtual string GetPlatform()
        {
            return string.Empty;
        }

        public virtual string GetPlatformVersion()
        {
            return string.Empty;
        }

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            this.InitializeProperties();
        }

        private void InitializeProperties()
        {
            this.Properties = new ModelProperties();
            // Each device gets its own CustomerData here until a loader replaces it with a shared
            // one.
            this.CustomerData = new CustomerData();
            // Unlike the other string properties, UserCode starts empty rather than null.
            this.UserCode = String.Empty;
        }
    }
}
