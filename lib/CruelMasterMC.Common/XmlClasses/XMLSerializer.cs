using System.IO;
using System.Xml.Serialization;

namespace CruelMasterMC.Common.XmlClasses
{
    /// <summary>Saves objects to XML files and reads them back (System.Xml.Serialization).</summary>
    public static class XMLSerializer
    {
        /// <summary>Writes <paramref name="obj"/> to <paramref name="path"/>, creating its folder; an existing file is replaced.</summary>
        public static void SaveToXML<T>(T obj, string path)
        {
            path = Shared.LocalPath(path);
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                serializer.Serialize(stream, obj);
        }

        /// <summary>Reads a <typeparamref name="T"/> from <paramref name="path"/>; default (null) when the file does not exist.</summary>
        public static T DeserializeXML<T>(string path)
        {
            path = Shared.LocalPath(path);
            if (!File.Exists(path))
                return default(T);
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = File.OpenRead(path))
                return (T)serializer.Deserialize(stream);
        }
    }
}
