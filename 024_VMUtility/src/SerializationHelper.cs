using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace VM.Utility
{
    /// <summary>
    /// XML serialization of settings and data objects to files, elements and strings.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Writes obj as XML to path, creating the folder when needed.
        /// </summary>
        public static void Serialization(object obj, string path)
        {
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            }
        }

        public static T DeSerialization<T>(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static object DeSerialization(Type type, XElement element)
        {
            using (var reader = element.CreateReader())
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        /// <summary>
        /// The XML text of obj; omitXmlDeclaration leaves out the declaration and the xsi/xsd namespaces.
        /// </summary>
        public static string ToXml(object obj, bool omitXmlDeclaration)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = omitXmlDeclaration, Indent = true }))
            {
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add(string.Empty, string.Empty);
                new XmlSerializer(obj.GetType()).Serialize(writer, obj, omitXmlDeclaration ? namespaces : null);
            }
            return builder.ToString();
        }
    }
}
