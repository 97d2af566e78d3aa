using System;
using System.Collections.Generic;
using System.Drawing;

namespace NormeZo
{
    /// <summary>
    /// Low-pass filter: each point is replaced by the mean of the last BufferLength points,
    /// itself included. A length below 1 counts as 1, which passes the points through.
    /// </summary>
    public class DF_DepthPass : DataFilters
    {
        private readonly Queue<PointF> _buffer = new Queue<PointF>();

        public int BufferLength { get; private set; }

        public DF_DepthPass(int bufferLength)
        {
            BufferLength = bufferLength;
        }

        public override void Reset()
        {
            lock (_buffer)
            {
                _buffer.Clear();
            }
        }

        public override PointF ProcessData(PointF pt)
        {
            lock (_buffer)
            {
                _buffer.Enqueue(pt);
                while (_buffer.Count > Math.Max(1, BufferLength))
                    _buffer.Dequeue();

                float x = 0, y = 0;
                foreach (PointF p in _buffer)
                {
                    x += p.X;
                    y += p.Y;
                }
                return new PointF(x / _buffer.Count, y / _buffer.Count);
            }
        }
    }
}
