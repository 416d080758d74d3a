/*
 * Wraps XmlSerializer to write objects to files or strings and read them back; each method builds
 * a serializer for T plus any extra types given for derived classes. SetXmlElementDataToCData
 * works on raw XML text instead, wrapping the content of one element in a CDATA section.
 */
namespace BelviLix.Plugins
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlSerializeUtils
    {
        /// <summary>
        /// FileMode.Create overwrites an existing file, and FileShare.None blocks other access
        /// while writing. extra_types has no default here, so callers pass null for none.
        /// </summary>
        public static void SerializeObject<T>(T obj, string file_name, Type[] extra_types )
        {
            FileStream fs = new FileStream(file_name, FileMode.Create, FileAccess.Write, FileShare.None);
            var serializer = extra_types != null ? new XmlSerializer(typeof(T), extra_types) : new XmlSerializer(typeof(T));
            serializer.Serialize(fs, obj);
            fs.Close();
        }

        public static string SerializeObject<T>(T obj, Type[] extra_types = null)
        {
            String retVal = String.Empty;

            var serializer = extra_types != null ? new XmlSerializer( typeof( T ), extra_types ) : new XmlSerializer( typeof( T ) );
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.Serialize(ms, obj);
                ms.Position = 0;
                // The stream is rewound first so the reader starts at the beginning of what was
                // written.
                TextReader tr = new StreamReader(ms);
                retVal = tr.ReadToEnd();
                ms.Close();
            }
            return retVal;
        }

        public static T DeserializeObjectFromFile<T>(string file_name, Type[] extra_types = null)
        {
            // FileShare.ReadWrite lets the file be read while another process has it open for
            // writing.
            FileStream fs = new FileStream(file_name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var serializer = extra_types != null ? new XmlSerializer(typeof(T), extra_types) : new XmlSerializer(typeof(T));
            T obj = (T)serializer.Deserialize(fs);
            fs.Close();
            return obj;
        }

        public static T DeserializeObject<T>(string xmlContent, Type[] extra_types = null)
        {
            MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xmlContent));
            var serializer = extra_types != null ? new XmlSerializer(typeof(T), extra_types) : new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(memoryStream);
        }

        /// <summary>
        /// CanDeserialize checks whether the document's root element matches what the serializer
        /// expects for T. On false, obj stays null and nothing is deserialized.
        /// </summary>
        public static bool TryDeserialize<T>(string xmlContent, Type[] extra_types, out T obj) where T : class
        {
            obj = null;
            XmlReader reader = XmlReader.Create(new StringReader(xmlContent));
            var serializer = extra_types != null ? new XmlSerializer(typeof(T), extra_types) : new XmlSerializer(typeof(T));
            bool result = serializer.CanDeserialize(reader);
            if (result)
            {
                obj = serializer.Deserialize(reader) as T;
            }
            return result;
        }

        /// <summary>
        /// Takes an opening tag such as &lt;Data&gt; and wraps in CDATA the content after its first
        /// occurrence, up to the first matching closing tag. For
        /// &lt;a&gt;&lt;Data&gt;x&lt;/Data&gt;&lt;/a&gt;, the start index is 3 + 6 = 9 and the
        /// result is &lt;a&gt;&lt;Data&gt;&lt;![CDATA[x]]&gt;&lt;/Data&gt;&lt;/a&gt;. The tag must
        /// match exactly, including any attributes.
        /// </summary>
        public static string SetXmlElementDataToCData(string xmlData_, string xmlElement_)
        {
            // Returns string.Empty only when the size test fails and the tag neither starts with <
            // nor ends with >; a well-formed tag continues even on short input.
            if (xmlElement_.Length < 1 || xmlData_.Length < (2 * xmlElement_.Length))
            {
                if (!xmlElement_.StartsWith("<") &&
                !xmlElement_.EndsWith(">"))
                {
                    return string.Empty;
                }
            }

            var endln = string.Empty;

            var startIndex = xmlData_.IndexOf(xmlElement_) + xmlElement_.Length;

            // When the content begins with a line break, CDATA starts after it, and line breaks
            // are added after both markers. At least two characters must follow the tag for this
            // Substring call.
            if (xmlData_.Substring(startIndex, 2) == Environment.NewLine)
            {
                startIndex += 2;
                endln = Environment.NewLine;
            }

            var xmlData_2 = xmlData_.Insert(startIndex, "<![CDATA[" + endln);
            // Searched after the insertion because the inserted text shifts every later index;
            // Insert(1, "/") turns <Data> into </Data>.
            var endIndex = xmlData_2.IndexOf(xmlElement_.Insert(1, "/"));

            return xmlData_2.Insert(endIndex, "]]>" + endln);
        }
    }
}
