/*
 * Holds a list of PluginAhu units that XmlSerializeUtils turns to and from XML, using known types
 * from PluginAhu plus this class. ConvertXmlToProject reads a file and deserializes it. It then
 * copies connection systems from the first unit of an existing project into each loaded unit and
 * sets the customer data and vendor on units and their children. An exception anywhere on that
 * path gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace BelviLix.Plugins.Models.AHU
{
    [DataContract(Name = "Project")]
    [XmlType("Project")]
    public class AhuProject : BaseModel
    {
        #region Constructor

        public AhuProject()
        {
            InitializeProperties();
        }

        public AhuProject(string id) : base(id)
        {
            InitializeProperties();
        }
        #endregion

        #region Data model

        /// <summary>
        /// Has no DataMember and carries XmlIgnore, so the selection is not stored by either
        /// serializer.
        /// </summary>
        [XmlIgnore]
        public string SelectedAhuID { get; set; }

        [DataMember(Name = "Ahus")]
        [XmlElement("Ahu")]
        public List<PluginAhu> Ahus { get; set; }

        /// <summary>
        /// Both the serialize and deserialize paths need this list so that unit and component
        /// subtypes are recognized.
        /// </summary>
        public static List<Type> GetKnownTypes()
        {
            var result = new List<Type>();
            result.AddRange(PluginAhu.GetKnownTypes());
            result.Add(typeof(AhuProject));
            return result;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// output must be non-null on entry, though its contents are ignored. A null output returns
        /// false and stays null.
        /// </summary>
        public static bool SerializeAhusAndComponents(ref string output, AhuProject project)
        {
            if (null == output)
            {
                return false;
            }

            output = XmlSerializeUtils.SerializeObject(project, GetKnownTypes().ToArray());
            return true;
        }

        public static AhuProject DeserializeAhusAndComponents(string input, List<Type> knownTypes)
        {
            if (null == input)
            {
                return null;
            }

            return XmlSerializeUtils.DeserializeObject<AhuProject>(input, knownTypes.ToArray());
        }


        /// <summary>
        /// A missing file is not treated as an error here; an empty string is passed to the
        /// deserializer instead. A null result or any exception returns null.
        /// </summary>
        public static AhuProject ConvertXmlToProject(string xmlFileName, AhuProject projectIn,
                                                     List<Type> knownTypes, CustomerData customerData)
        {
            // Collected information in the loaded files
            AhuProject loadedAhusAndComponents = null;

            try
            {
                #region Loading xml config file, and converting
                string output_xml_str = string.Empty;

                if (File.Exists(xmlFileName))
                {
                    // Read with Windows code page 1252 rather than the default UTF-8.
                    output_xml_str = File.ReadAllText(xmlFileName, System.Text.Encoding.GetEncoding(1252));
                }

                loadedAhusAndComponents = DeserializeAhusAndComponents(output_xml_str, knownTypes);
                #endregion

                #region generate some additional IDs
                if (null != loadedAhusAndComponents)
                {
                    foreach (PluginAhu unit in loadedAhusAndComponents.Ahus)
                    {
                        // Only projectIn's first unit serves as the source, for every loaded unit.
                        if (projectIn != null && projectIn.Ahus != null && projectIn.Ahus.Count > 0)
                            unit.CopyConnectionSystems(projectIn.Ahus[0]);

                        unit.CustomerData = customerData;

                        unit.Childs.ForEach(delegate (PluginAhu child)
                        {
                            child.CustomerData = customerData;
                        });

                        // Vendor comes from the customer data assigned just before, so it must
                        // follow that assignment.
                        unit.Vendor = unit.CustomerData.Customer;
                    }
                }
                #endregion
            }
            // Deserialize failing is not a catastrophe, continue...
            catch (Exception)
            {
                loadedAhusAndComponents = null;
            }
            return loadedAhusAndComponents;

        }
        #endregion

        #region Private methods

        [OnDeserializing]
        private void OnDeserializingMethod(StreamingContext context)
        {
            InitializeProperties();
        }

        private void InitializeProperties()
        {
            Properties = new ModelProperties();
            Ahus = new List<PluginAhu>();
        }

        /// <summary>
        /// IDs must match first. Except then checks that both lists hold the same distinct items
        /// under PluginAhu equality; it ignores duplicates, so [A, A] and [A] pass. Finally each
        /// unit here needs a PluginAhu.Compare match in project, and the reverse direction is not
        /// checked.
        /// </summary>
        public bool Compare(AhuProject project)
        {
            if (ID != project.ID)
            {
                return false;
            }

            if (Ahus.Except(project.Ahus).Any() || project.Ahus.Except(Ahus).Any())
            {
                return false;
            }

            bool isQSame = true;
            foreach (PluginAhu ahu in Ahus)
            {
                if (project.Ahus.Find(ahu.Compare) == null)
                {
                    isQSame = false;
                    break;
                }
            }

            return isQSame;
        }

        #endregion
    }
}
