using System.Collections.Generic;

namespace GPS
{
    /// <summary>
    /// State of the one exchange with the unit that runs at a time: the packet number, the mode,
    /// the checksum of the last request and the bytes of the last accepted reply.
    /// </summary>
    class HIDControler
    {
        public static int PACKNO = 0;
        public static int MCU_MODE = 0;
        public static int CHECK_SUM_DATA = 0;
        /// <summary>
        /// The reply's bytes after the report ID.
        /// </summary>
        public static List<byte> INPUT_DATA = new List<byte>();

        /// <summary>
        /// Writes value into buffer[offset..offset+3], little-endian.
        /// </summary>
        public static void INT_TO_BYTE(int value, ref byte[] buffer, int offset)
        {
            for (int i = 0; i < 4; i++)
            {
                buffer[offset + i] = (byte)(value >> (8 * i));
            }
        }
    }
}
