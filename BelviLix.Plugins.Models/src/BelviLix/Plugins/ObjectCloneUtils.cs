namespace BelviLix.Plugins
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization.Formatters.Binary;

    /// <summary>
    /// Helpers for copying objects.
    /// </summary>
    public class ObjectCloneUtils
    {
        /// <summary>
        /// Create deep copy of an object. Only returns properties that are marked as [Serializable]
        /// </summary>
        public static T DeepClone<T>(T obj)
        {
            using ( var ms = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                // Rewind so Deserialize starts at the first byte the formatter wrote.
                ms.Position = 0;

                return (T)formatter.Deserialize(ms);
            }
        }

        /// <summary>
        /// Simple clone extension to create a copy of an object.
        /// </summary>
        public static object Clone(object obj)
        {
            // The runtime type needs a public parameterless constructor. Reference-typed values
            // are assigned, not copied, so the copy shares them with obj.
            var copy = Activator.CreateInstance( obj.GetType() );
            foreach( var property in obj.GetType().GetProperties() )
            {
                // Properties lacking a getter or setter, or with a non-serializable type, keep
                // whatever the constructor set.
                if( property.CanRead && property.CanWrite && property.PropertyType.IsSerializable )
                {
                    property.SetValue( copy, property.GetValue( obj, null ), null );
                }
            }

            return copy;
        }
    }
}
