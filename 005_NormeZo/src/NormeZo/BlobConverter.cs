/*
 * Static helpers that decode raw byte buffers into an array of 64-bit integers, a string, a PointF
 * array and a Rectangle. Each reads values with BitConverter, in the machine's byte order, at
 * consecutive offsets. None checks the buffer length beyond what BitConverter itself enforces.
 */
using System;

namespace NormeZo
{
    class BlobConverter
    {
        public static long[] byteArrayToLongArray(byte[] source)
        {
            // Integer division drops any trailing bytes: a 20-byte buffer gives two longs, and its
            // last four bytes are ignored.
            int nh = source.Length / sizeof(long);
            long[] dest = new long[nh];
            int ix = 0;
            for (int i = 0; i < nh; i++)
            {
                dest[i] = BitConverter.ToInt64(source, ix);
                ix += 8;
            }
            return dest;
        }

        public static string byteArrayToString(byte[] source)
        {
            string sn = "";
            // Each pair of bytes is read as one UTF-16 code unit. With an odd-length buffer, the
            // last ToChar call throws because only one byte remains at that index.
            for (int i = 0; i < source.Length; i+=2)
            {
                sn += BitConverter.ToChar(source, i).ToString();
            }
            return sn;
        }

        public static System.Drawing.PointF[] byteArrayToPointFArray(byte[] source)
        {
            // Each point takes eight bytes, X then Y. A 20-byte buffer gives two points, and its
            // last four bytes are ignored.
            int nh = source.Length / sizeof(float) / 2;
            System.Drawing.PointF[] dest = new System.Drawing.PointF[nh];
            int ix = 0;
            for (int i = 0; i < nh; i++)
            {
                dest[i] = new System.Drawing.PointF();
                dest[i].X = BitConverter.ToSingle(source, ix);
                ix += 4;
                dest[i].Y = BitConverter.ToSingle(source, ix);
                ix += 4;
            }
            return dest;
        }

        public static System.Drawing.Rectangle byteArrayToRectangle(byte[] source)
        {
            // Reads four consecutive ints at offsets 0, 4, 8 and 12 as x, y, width and height, so
            // the buffer needs at least 16 bytes.
            int lengthInt = sizeof(int);
            int x = BitConverter.ToInt32(source, 0);
            int y = BitConverter.ToInt32(source, lengthInt);
            int width = BitConverter.ToInt32(source, lengthInt * 2);
            int height = BitConverter.ToInt32(source, lengthInt * 3);
            return new System.Drawing.Rectangle(x,y,width,height);
        }

    }
}
