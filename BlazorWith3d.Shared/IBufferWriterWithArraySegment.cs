using System.Buffers;

namespace BlazorWith3d.Shared;

/// <summary>
/// A buffer writer that also shows what it holds so far, so a serializer can go back and fill in
/// a header it reserved.
/// </summary>
public interface IBufferWriterWithArraySegment<T> : IBufferWriter<T>
{
    ArraySegment<T> WrittenArray { get; }
}
