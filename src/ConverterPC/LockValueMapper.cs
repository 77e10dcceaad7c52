using System;

namespace ConverterPC
{
    /// <summary>
    /// Trigger lock: the byte 0-255 on the converter is the ratio 1.0 down to 0.25
    /// </summary>
    public static class LockValueMapper
    {
        private const double MaxRatio = 1.0;
        private const double MinRatio = 0.25;

        public static double MapForward(byte value)
        {
            return MaxRatio + (MinRatio - MaxRatio) * value / 255.0;
        }

        public static byte MapReverse(double ratio)
        {
            return (byte)Math.Round((ratio - MaxRatio) * 255.0 / (MinRatio - MaxRatio));
        }
    }
}
