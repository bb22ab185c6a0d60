/*
 * Checks that BlazorJsonBinaryApiSerializer can write two different messages back to back into one
 * buffer and read them back in order. The theory runs once with a plain ArrayBufferWriter and once
 * with a writer that exposes its written bytes, so both the serializer's ordinary path and its
 * in-place path are covered. Each read reports how many bytes it consumed, and that count
 * positions the second read.
 */
using System.Buffers;
using System.Runtime.InteropServices;
using BlazorWith3d.ExampleApp.Client.Shared;
using BlazorWith3d.Shared;
using BlazorWith3d.Shared.Blazor;
using Xunit;

namespace BlazorWith3d.Tests;

public class BlazorJsonBinaryApiSerializerTests
{
    /// <summary>
    /// Shows what it has written, which takes the serializer's in-place path.
    /// </summary>
    class SegmentWriter : IBufferWriterWithArraySegment<byte>
    {
        readonly ArrayBufferWriter<byte> _inner = new(16);

        /// <summary>
        /// TryGetArray succeeds for the array behind ArrayBufferWriter's memory, giving a segment
        /// over only the bytes written so far.
        /// </summary>
        public ArraySegment<byte> WrittenArray => MemoryMarshal.TryGetArray(_inner.WrittenMemory, out var segment) ? segment : default;
        public void Advance(int count) => _inner.Advance(count);
        public Memory<byte> GetMemory(int sizeHint = 0) => _inner.GetMemory(sizeHint);
        public Span<byte> GetSpan(int sizeHint = 0) => _inner.GetSpan(sizeHint);
    }

    public static TheoryData<string> Writers => ["plain", "segment"];

    [Theory]
    [MemberData(nameof(Writers))]
    public void MessagesWrittenOneAfterAnotherReadBackInOrder(string writerKind)
    {
        var serializer = new BlazorJsonBinaryApiSerializer();
        IBufferWriter<byte> writer = writerKind == "plain" ? new ArrayBufferWriter<byte>() : new SegmentWriter();
        var first = new AddBlockTemplate { TemplateId = 3, Size = new(2, 1, 0.5f), Visuals2dUri = "a.png" };
        var second = new RaycastResponse { IsBlockHit = true, HitBlockId = 7, HitWorld = new(1, -2, 3) };

        serializer.SerializeObject(first, writer);
        serializer.SerializeObject(second, writer);

        // The plain writer's bytes are copied into a fresh array so both cases hand the serializer
        // an ArraySegment.
        var bytes = writer is SegmentWriter segmentWriter ? segmentWriter.WrittenArray : new ArraySegment<byte>(((ArrayBufferWriter<byte>)writer).WrittenSpan.ToArray());
        var readFirst = serializer.DeserializeObject<AddBlockTemplate>(bytes, out var firstLength);
        var readSecond = serializer.DeserializeObject<RaycastResponse>(bytes.Slice(firstLength), out var secondLength);

        // Each message begins with a 4-byte length in machine byte order, so the first read must
        // consume that prefix plus the length it states.
        Assert.Equal(4 + BitConverter.ToInt32(bytes.AsSpan(0, 4)), firstLength);
        // Together the two reads must consume every written byte, with nothing left over.
        Assert.Equal(bytes.Count, firstLength + secondLength);
        Assert.Equivalent(first, readFirst, strict: true);
        Assert.Equivalent(second, readSecond, strict: true);
    }
}
