// Stand-in for the graphics driver library's display colour service (ServiceLibrary): per-display
// gamma, brightness and contrast for the red, green and blue channels, stored in the fake machine.
using System;

namespace ServiceLibrary
{
    /// <summary>
    /// The colour settings of one display (device). Gamma is in hundredths (30..280, default
    /// 100), brightness -50..50 (default 0), contrast 0..100 (default 50). The displays of the
    /// machine have no hue/saturation control.
    /// </summary>
    public class ColorInfo
    {
        public CDevice device;
        public bool bGammaSupport;
        public bool bHLSSupport;
        public int selectedColor;
        public ColorFeature Gamma;
        public ColorFeature Brightness;
        public ColorFeature Contrast;
        public ColorFeature Hue;
        public ColorFeature Saturation;
        public GammaRamp gammaRamp;
        public GamutExpansion gamutExpansion;

        /// <summary>Reads the display's current colour settings; false when it is not connected.</summary>
        public bool FillColorInfo()
        {
            FakeDisplay display = device == null ? null : FakeDriver.Find(device.U32DeviceID);
            bGammaSupport = display != null;
            bHLSSupport = false;
            if (display == null)
                return false;
            Gamma = new ColorFeature(30, 280, 100, display.Gamma);
            Brightness = new ColorFeature(-50, 50, 0, display.Brightness);
            Contrast = new ColorFeature(0, 100, 50, display.Contrast);
            gammaRamp = new GammaRamp();
            return GetGammaRamp();
        }

        /// <summary>Stores the current values (clamped to their ranges) as the display's colour settings.</summary>
        public bool SetColor(CDevice target)
        {
            FakeDisplay display = target == null ? null : FakeDriver.Find(target.U32DeviceID);
            if (display == null || Gamma == null || Brightness == null || Contrast == null)
                return false;
            Gamma.CopyTo(display.Gamma);
            Brightness.CopyTo(display.Brightness);
            Contrast.CopyTo(display.Contrast);
            return true;
        }

        /// <summary>Recomputes the gamma ramp from the current values.</summary>
        public bool GetGammaRamp()
        {
            if (Gamma == null || Brightness == null || Contrast == null)
                return false;
            if (gammaRamp == null)
                gammaRamp = new GammaRamp();
            for (int channel = 0; channel < 3; channel++)
            {
                double gamma = Gamma.I32CurrentValues[channel] / 100.0;
                double contrast = Contrast.I32CurrentValues[channel] / 50.0;
                double brightness = Brightness.I32CurrentValues[channel] / 100.0;
                for (int i = 0; i < 256; i++)
                {
                    double value = Math.Pow(i / 255.0, 1 / gamma) * contrast + brightness;
                    gammaRamp.Ramp[channel, i] = (ushort)(Math.Max(0, Math.Min(1, value)) * 65535);
                }
            }
            return true;
        }
    }

    /// <summary>One colour control with a value per channel (red, green, blue).</summary>
    public class ColorFeature : ICloneable
    {
        public int[] I32CurrentValues = new int[3];
        public int I32MinValue;
        public int I32MaxValue;
        public int I32DefaultValue;

        internal ColorFeature(int min, int max, int defaultValue, int[] values)
        {
            I32MinValue = min;
            I32MaxValue = max;
            I32DefaultValue = defaultValue;
            values.CopyTo(I32CurrentValues, 0);
        }

        internal void CopyTo(int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = Math.Max(I32MinValue, Math.Min(I32MaxValue, I32CurrentValues[i]));
        }

        public bool IsAllColorChannelsValueSame()
        {
            return I32CurrentValues[0] == I32CurrentValues[1] && I32CurrentValues[1] == I32CurrentValues[2];
        }

        public bool IsSetToDefault()
        {
            return IsAllColorChannelsValueSame() && I32CurrentValues[0] == I32DefaultValue;
        }

        public object Clone()
        {
            return new ColorFeature(I32MinValue, I32MaxValue, I32DefaultValue, I32CurrentValues);
        }
    }

    /// <summary>The 256-entry red, green and blue ramps the display hardware uses.</summary>
    public class GammaRamp : ICloneable
    {
        public ushort[,] Ramp = new ushort[3, 256];

        public object Clone()
        {
            return new GammaRamp { Ramp = (ushort[,])Ramp.Clone() };
        }
    }

    /// <summary>Gamut expansion setting; the displays of the machine report none.</summary>
    public class GamutExpansion : ICloneable
    {
        public object Clone()
        {
            return new GamutExpansion();
        }
    }
}
