/*
 * Abstract contract for filters that map each PointF and reset.
 */
using System.Drawing;

namespace NormeZo
{
    public abstract class DataFilters
    {
        public abstract void Reset();

        public abstract PointF ProcessData(PointF pt);
    }
}
