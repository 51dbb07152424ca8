/*
 * Turns any serializable object into a byte array by writing it with BinaryFormatter through a
 * GZip stream. The tests cut this kind of payload into packets and decompress it back into the
 * same object.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace Solredex.CC.ChatHelper
{
    public static class P2PHelper
    {
        /// <summary>
        /// BinaryFormatter 序列化后 GZip 压缩
        /// </summary>
        public static byte[] GetBinaryFormatDataCompress(object obj)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(memory, CompressionMode.Compress))
                {
                    new BinaryFormatter().Serialize(zip, obj);
                }
                // The GZip stream has been disposed by this point, which flushes its last
                // compressed block. ToArray still works on the MemoryStream it closed, so the
                // array holds the complete payload.
                return memory.ToArray();
            }
        }
    }
}
