// Stand-in for the WinRT byte buffers of Windows.Storage.Streams: the HEG sensor code writes
// single bytes to characteristics and reads the sensor's notifications and read results.
using System;

namespace Windows.Storage.Streams
{
    public enum ByteOrder
    {
        LittleEndian,
        BigEndian
    }

    public interface IBuffer
    {
        uint Length { get; }
    }

    /// <summary> The bytes of one GATT value. </summary>
    internal class ByteBuffer : IBuffer
    {
        internal ByteBuffer(byte[] bytes) { Bytes = bytes; }
        internal byte[] Bytes { get; }
        public uint Length { get { return (uint)Bytes.Length; } }
    }

    public class DataReader
    {
        private readonly byte[] _bytes;
        private int _position;

        private DataReader(byte[] bytes) { _bytes = bytes; }

        /// <summary> As in WinRT, a new reader reads big-endian. </summary>
        public ByteOrder ByteOrder { get; set; } = ByteOrder.BigEndian;

        public uint UnconsumedBufferLength { get { return (uint)(_bytes.Length - _position); } }

        public static DataReader FromBuffer(IBuffer buffer)
        {
            return new DataReader(((ByteBuffer)buffer).Bytes);
        }

        public byte ReadByte()
        {
            if (_position >= _bytes.Length)
                throw new IndexOutOfRangeException("DataReader: no byte left in the buffer");
            return _bytes[_position++];
        }

        public void ReadBytes(byte[] value)
        {
            if (value.Length > UnconsumedBufferLength)
                throw new IndexOutOfRangeException("DataReader: not enough bytes left in the buffer");
            Array.Copy(_bytes, _position, value, 0, value.Length);
            _position += value.Length;
        }
    }

    public class DataWriter
    {
        private System.Collections.Generic.List<byte> _bytes = new System.Collections.Generic.List<byte>();

        public void WriteByte(byte value)
        {
            _bytes.Add(value);
        }

        /// <summary> Hands the written bytes over as a buffer; the writer starts empty again. </summary>
        public IBuffer DetachBuffer()
        {
            ByteBuffer result = new ByteBuffer(_bytes.ToArray());
            _bytes.Clear();
            return result;
        }
    }
}
