/*
 * Converts objects of one type to and from JSON bytes, using one DataContractJsonSerializer per
 * type argument that is created once and reused on every call.
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace BelriZa
{
    internal static class JsonSerializer<T>
    {
        private static DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

        public static T Deserialize(byte[] jsonBuffer)
        {
            using (MemoryStream ms = new MemoryStream(jsonBuffer))
            {
                return (T)serializer.ReadObject(ms);
            }
        }

        public static byte[] Serialize(T jsonObject)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                serializer.WriteObject(ms, jsonObject);
                // ToArray copies only the bytes that were written, not the stream's unused
                // capacity.
                return ms.ToArray();
            }
        }
    }
}
