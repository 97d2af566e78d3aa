namespace Helper
{
    /// <summary>
    /// CRC checksums.
    /// </summary>
    public static class CRC
    {
        /// <summary>
        /// CRC-16 (polynomial 0x8005, reflected as 0xA001, start value 0) over the bytes.
        /// </summary>
        public static ushort CRC16S_ushort(byte[] data)
        {
            ushort crc = 0;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }
}
