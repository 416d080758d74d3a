/*
 * Checks an XML string against an XSD chosen by ValidationClass; the dictionary maps each class to
 * a path relative to the executing assembly's directory. Validate loads that schema, parses the
 * text and validates it. The event handler turns reported issues into exceptions, and Validate
 * converts every exception into a false result, passing the message back through the ref
 * parameter.
 */
namespace BelviLix.Plugins.Schemas
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.Schema;

    public class ProductXmlSchemaValidator
    {
        /* This enum should contain validators for all products/devices. Update the dictionary in method InitializeSchemaDictionary. */
        public enum ValidationClass { AirDevice = 1, CoolingDevice = 2, HeatingDevice = 3, ElectricalDevice = 4 };
        /// <summary>
        /// Only AirDevice has an entry, added in the constructor; the other enum values have no
        /// schema.
        /// </summary>
        private Dictionary<ValidationClass, String> schemaDictionary;

        public ProductXmlSchemaValidator()
        {
            InitializeSchemaDictionary();
        }

        /// <summary>
        /// A class with no dictionary entry skips validation entirely and returns true, leaving
        /// message unchanged.
        /// </summary>
        public bool Validate(String xml, ValidationClass validationClass, ref String message)
        {
            try
            {
                XmlSchemaSet schema = new XmlSchemaSet();

                /* Select a proper validator for action according to XML element tags */
                if (schemaDictionary.ContainsKey(validationClass))
                {
                    String xsdPath = schemaDictionary[validationClass];
                    String executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); // Plugins executable path

                    String xsdFullPath = Path.Combine(executablePath, xsdPath);
                    schema.Add(String.Empty, xsdFullPath);
                    XDocument.Parse(xml).Validate(schema, ValidationEventHandler);
                }
            }
            catch (XmlSchemaValidationException schemaException)
            {
                message = schemaException.Message;
                return false;
            }
            catch (Exception ex)
            {
                // Catches XML parse errors, a missing or invalid schema file and anything else, so
                // Validate does not throw.
                message = ex.Message;
                return false;
            }
            return true;
        }

        private void ValidationEventHandler(Object sender, ValidationEventArgs e)
        {
            XmlSeverityType type = XmlSeverityType.Warning;
            // TryParse of the literal "Error" always succeeds and sets type to Error. As a result
            // this throws for every event the validator raises, warnings included, which stops
            // validation at the first one.
            if (Enum.TryParse("Error", out type))
            {
                if (type == XmlSeverityType.Error)
                {
                    throw new XmlSchemaValidationException(e.Message);
                }
            }
        }

        private void InitializeSchemaDictionary()
        {
            schemaDictionary = new Dictionary<ValidationClass, String>();

            schemaDictionary.Add(ValidationClass.AirDevice, @"XmlSchemas\AirDeviceSchema.xsd");
        }
    }
}
