using System.Buffers;

namespace BlazorWith3d.Shared;

public interface IBinaryApiSerializer
{
    void SerializeObject<T>(T obj, IBufferWriter<byte> bufferWriter);

    /// <summary>
    /// Reads one object from the start of bytes; readBytes tells where the next one begins.
    /// </summary>
    T DeserializeObject<T>(ArraySegment<byte> bytes, out int readBytes);
}
