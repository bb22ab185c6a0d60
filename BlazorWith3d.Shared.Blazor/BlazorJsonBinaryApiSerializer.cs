using System;
using System.Buffers;
using System.Collections.Generic;
using System.Runtime.InteropServices.JavaScript;
using System.Text;
using System.Text.Json;

namespace BlazorWith3d.Shared.Blazor;

public class BlazorJsonBinaryApiSerializer : IBinaryApiSerializer
{
    private static readonly JsonSerializerOptions _options = new()
    {
        IncludeFields = true,
#if DEBUG
        WriteIndented = true,
#endif
    };
    
    public void SerializeObject<T>(T obj, IBufferWriter<byte> bufferWriter)
    {
        if (bufferWriter is IBufferWriterWithArraySegment<byte> bufferWriterWithArraySegment)
        {
            // Reserve space for the size of the JSON string (4 bytes)
            var currentWrittenCount = bufferWriterWithArraySegment.WrittenArray.Count;
            bufferWriter.Advance(4);

            var bytesWritten = 0;
            using (var utf8JsonWriter = new Utf8JsonWriter(bufferWriter, new JsonWriterOptions
            {
                Indented = false
            }))
            {
                JsonSerializer.Serialize(utf8JsonWriter, obj, _options);
                utf8JsonWriter.Flush();
                bytesWritten = (int)utf8JsonWriter.BytesCommitted;
            }

            // Write the actual size of the JSON string
            var jsonSizeBytes = BitConverter.GetBytes(bytesWritten);
            jsonSizeBytes.CopyTo(bufferWriterWithArraySegment.WrittenArray.Slice(currentWrittenCount).AsSpan());
        }
        else
        {
            var json = JsonSerializer.Serialize(obj, _options);
            var jsonBytes = Encoding.UTF8.GetBytes(json);

            // Write the size of the JSON string (as an Int32, for example)
            var sizeBytes = BitConverter.GetBytes(jsonBytes.Length);
            if (sizeBytes.Length != 4)
            {
                throw new InvalidOperationException();
            }
            bufferWriter.Write(sizeBytes);

            // Write the JSON string bytes
            bufferWriter.Write(jsonBytes);
        }
    }

    public T DeserializeObject<T>(ArraySegment<byte> bytes, out int readBytes)
    {
        // Read the size of the JSON string (assuming it's an Int32)
        var sizeBytes = bytes.Slice(0, 4); // Assuming the size is the first 4 bytes
        var length = BitConverter.ToInt32(sizeBytes);

        // Read out the specified number of bytes representing the JSON string
        var jsonBytes = bytes.Slice(4, length);
        readBytes = length + 4;
        return JsonSerializer.Deserialize<T>(jsonBytes, _options)!;
    }
}
