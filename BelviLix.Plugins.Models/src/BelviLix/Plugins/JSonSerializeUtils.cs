/*
 * Converts objects to and from JSON text through DataContractJsonSerializer, using UTF-8 bytes in
 * a memory stream in both directions.
 */
namespace BelviLix.Plugins
{
    using System.IO;
    using System.Text;
    using System.Runtime.Serialization.Json;
    
    public class JSonSerializeUtils
    {
        public static string SerializeObject<T>( T t )
        {
            // Uses the runtime type of t rather than T, so members of a derived type are written;
            // a null t throws here.
            var ser= new DataContractJsonSerializer( t.GetType() );
            MemoryStream ms = new MemoryStream();
            ser.WriteObject( ms, t );
            string jsonString = Encoding.UTF8.GetString( ms.ToArray());
            ms.Close();
            return jsonString;
        }
        
        public static T DeserializeObject<T>( string jsonString )
        {
            var Ser = new DataContractJsonSerializer( typeof( T ) );
            MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
            return (T)Ser.ReadObject(ms);
        }
    }
}
