using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace PelvoZa.libSvCommonUtilities
{
    /// <summary>
    /// Data contract XML, as the data service and the saved plan snapshot use it.
    /// </summary>
    public static class SerializationManager
    {
        public static string Serialize(object value)
        {
            MemoryStream xml = new MemoryStream();
            new DataContractSerializer(value.GetType()).WriteObject(xml, value);
            return Encoding.UTF8.GetString(xml.ToArray());
        }

        public static object Deserialize(Type type, byte[] xml)
        {
            return new DataContractSerializer(type).ReadObject(new MemoryStream(xml));
        }
    }
}
