/*
 * Writes an object to an XML file and reads one back with XmlSerializer, using the object's
 * runtime type for writing and T for reading.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace ConverterPC
{
    /// <summary>
    /// Profiles are kept as XML
    /// </summary>
    public static class SerializeClass
    {
        public static void SerializeToXml(string path, object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            // The file at path is created or overwritten.
            using (StreamWriter writer = new StreamWriter(path))
            {
                serializer.Serialize(writer, obj);
            }
        }

        /// <summary>
        /// null when the file is not a T
        /// </summary>
        public static T DeserializeFromXml<T>(string path) where T : class
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StreamReader reader = new StreamReader(path))
            {
                try
                {
                    // Malformed XML or an unexpected root element raises
                    // InvalidOperationException, which becomes null; a missing file throws from
                    // the StreamReader, outside the try.
                    return serializer.Deserialize(reader) as T;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }
        }
    }
}
