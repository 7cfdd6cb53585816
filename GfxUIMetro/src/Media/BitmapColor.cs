/*
 * Holds one pixel's channels as longs and converts between RGB and YUV with integer fixed-point
 * math: the coefficients are scaled by 256 and each sum is shifted right by 8.
 */
namespace GfxUIMetro.Media
{
    public class BitmapColor
    {
        public long lY { get; set; }
        public long lU { get; set; }
        public long lV { get; set; }
        public long lR { get; set; }
        public long lG { get; set; }
        public long lB { get; set; }
        public long lA { get; set; }

        public void Init()
        {
            lY = 0;
            lU = 0;
            lV = 0;
            lR = 0;
            lG = 0;
            lB = 0;
            lA = 0;
        }
 
        public void ClampRGB()
        {
            if (lR > 255)
                lR = 255;
            if (lG > 255)
                lG = 255;
            if (lB > 255)
                lB = 255;
            if (0 > lR)
                lR = 0;
            if (0 > lG)
                lG = 0;
            if (0 > lB)
                lB = 0;
        }

        public void ConvertRGBtoYUV()
        {
            // Nothing is clamped here. Example: R=G=B=255 gives (220*255)>>8 = 219, so Y = 235,
            // while U and V are both 128 because their coefficients sum to zero. Negative sums
            // shift arithmetically and round toward negative infinity.
            lY = ( ( 66 * lR + 129 * lG +  25 * lB) >> 8) + 16;
            lU = ( (-38 * lR + -74 * lG + 112 * lB) >> 8) + 128;
            lV = ( (112 * lR + -94 * lG +  -18 * lB) >> 8) + 128;
        }

        public void ConvertYUVtoRGB()
        {
            // Adding 128 before the shift rounds to the nearest value, and the results are then
            // clamped to 0..255. For example, Y=16 with U=V=128 gives R, G and B of 0.
            lR = ( (298 * (lY - 16)                   + 409 * ( lV - 128) + 128) >> 8);
            lG = ( (298 * (lY - 16) + -100 * (lU - 128) + -208 * ( lV - 128) + 128) >> 8);
            lB = ( (298 * (lY - 16) +  516 * (lU - 128)                      + 128) >> 8);
            ClampRGB();
        }
    }
}
