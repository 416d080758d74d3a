/*
 * Holds a list of PluginDevice objects and converts it to and from XML through XmlSerializeUtils,
 * passing a known-types list so that the listed device-related types can be handled.
 * ConvertXmlToProject reads a file as text, deserializes it and then gives every device the
 * caller's CustomerData; any failure along the way ends as a null result. Both constructors and
 * the OnDeserializing hook call InitializeProperties, so Properties and Devices are never left
 * null before data is filled in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Device
{
    /// <summary>
    /// Represents a device project.
    /// This class is used for specifying all devices to be imported or exported.
    /// </summary>
    [DataContract(Name = "Project")]
    [XmlType("Project")]
    public class DeviceProject : AHU.BaseModel
    {
        public DeviceProject()
        {
            this.InitializeProperties();
        }

        public DeviceProject(string id):
            base(id)
        {
            this.InitializeProperties();
        }

        [DataMember(Name = "Devices")]
        [XmlElement("Devices")]
        public List<PluginDevice> Devices { get; set; }

        /// <summary>
        /// Combines the device-level types with DeviceProject itself, so one array covers the whole
        /// object graph for the serializer.
        /// </summary>
        public static List<Type> GetKnownTypes()
        {
            List<Type> knownTypes = new List<Type>();
            knownTypes.AddRange(PluginDevice.GetKnownTypes());
            knownTypes.Add(typeof(DeviceProject));

            return knownTypes;
        }

        /// <summary>
        /// Serializes the devices.
        /// </summary>
        /// <param name="output">The serialized devices.</param>
        /// <param name="project">The project with all devices.</param>
        /// <returns>True if the serialization was successful.</returns>
        public static bool SerializeDevices(ref string output, DeviceProject project)
        {
            // A null output returns false with nothing serialized, so callers must pass a non-null
            // string such as string.Empty; its previous content is overwritten.
            if (output == null) return false;

            output = XmlSerializeUtils.SerializeObject(project, GetKnownTypes().ToArray());

            return true;
        }

        /// <summary>
        /// Deserializes the devices.
        /// </summary>
        /// <param name="input">The serialized devices.</param>
        /// <param name="knownTypes">Known types.</param>
        /// <returns></returns>
        public static DeviceProject DeserializeDevices(string input, List<Type> knownTypes)
        {
            // A null input gives null without calling the serializer; knownTypes must not be null,
            // because ToArray is called on it.
            if (input == null) return null;

            return XmlSerializeUtils.DeserializeObject<DeviceProject>(input, knownTypes.ToArray());
        }

        public static DeviceProject ConvertXmlToProject(string xmlFileName, DeviceProject projectIn, List<Type> knownTypes, CustomerData customerData)
        {
            DeviceProject projectOut = null;

            try
            {
                string xml = string.Empty;

                // A missing file leaves xml empty but still passes it on; any exception that
                // follows is caught below and turned into null.
                if (File.Exists(xmlFileName))
                {
                    xml = File.ReadAllText(xmlFileName, Encoding.GetEncoding(1252));
                }

                projectOut = DeviceProject.DeserializeDevices(xml, knownTypes);

                if (projectOut != null)
                {
                    // Every device gets the same CustomerData instance, which replaces the one
                    // made in PluginDevice.InitializeProperties; it is marked XmlIgnore, so it
                    // never comes from the file.
                    foreach (var device in projectOut.Devices)
                    {
                        device.CustomerData = customerData;
                    }
                }
            }
            catch
            {
                // The catch covers reading, decoding and deserialization alike, so callers can
                // only tell success from failure by a null result.
                projectOut = null;
            }

            return projectOut;
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this hook is what creates
        /// Properties and Devices before members are read.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            this.InitializeProperties();
        }

        private void InitializeProperties()
        {
            this.Properties = new AHU.ModelProperties();
            this.Devices = new List<PluginDevice>();
        }
    }
}
