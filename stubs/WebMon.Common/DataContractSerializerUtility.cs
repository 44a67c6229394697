// Stands in for the host program's common library (WebMon.Common): the file serializer that the
// plug-in's settings part uses.
using System.IO;
using System.Runtime.Serialization;
using WebMon.Common.Interfaces;

namespace WebMon.Common.Utils
{
    /// <summary>
    /// Writes T to the file at a path with DataContractSerializer and reads it back.
    /// </summary>
    public class DataContractSerializerUtility<T> : ISerializer<T>
    {
        private DataContractSerializer serializer = new DataContractSerializer(typeof(T));

        public void Serialize(T obj, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                this.serializer.WriteObject(stream, obj);
            }
        }

        public T Deserialize(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)this.serializer.ReadObject(stream);
            }
        }
    }
}
