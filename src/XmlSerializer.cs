/*
 * Wraps .NET's XmlSerializer. Serializing uses the object's runtime type, and deserializing turns
 * the InvalidOperationException raised for bad xml into null.
 */
using System;
using System.IO;

namespace FrameWatch
{
    /// <summary>
    /// objects to xml text and back; text that isn't valid gives null
    /// </summary>
    public static class XmlSerializer
    {
        public static string SerializeToXml(object value)
        {
            using var writer = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(value.GetType()).Serialize(writer, value);
            return writer.ToString();
        }

        public static T DeserializeXml<T>(string xml) where T : class
        {
            try
            {
                using var reader = new StringReader(xml);
                // A null xml string throws ArgumentNullException from StringReader, which is not
                // caught here.
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
