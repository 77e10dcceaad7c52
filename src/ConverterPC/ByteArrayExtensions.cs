/*
 * Byte-array helpers: copying a slice, splitting a buffer into 8-byte macro steps while dropping
 * all-zero ones, and writing bytes as uppercase hex.
 */
using System;
using System.Linq;
using System.Text;

namespace ConverterPC
{
    public static class ByteArrayExtensions
    {
        private const int MacroStepLength = 8;

        public static byte[] SubArray(this byte[] data, int start, int length)
        {
            // A negative length, or a start plus length past the end of data, throws instead of
            // padding or truncating.
            byte[] result = new byte[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// The 8-byte macro steps; an all-zero step is no step
        /// </summary>
        public static byte[][] MacroStepArray(this byte[] data)
        {
            // Bytes after the last full 8 are ignored: a 20-byte buffer gives at most two steps,
            // and bytes 16-19 are dropped.
            return Enumerable.Range(0, data.Length / MacroStepLength)
                .Select(i => data.SubArray(i * MacroStepLength, MacroStepLength))
                .Where(step => step.Any(b => b != 0))
                .ToArray();
        }

        public static string ToHexString(this byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            StringBuilder builder = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                // Each byte becomes two characters, so {0x0A, 0xFF} gives "0AFF" and an empty
                // array gives an empty string.
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }
    }
}
