// Stand-in for the graphics driver library's video (media) settings (ServiceLibrary and
// ServiceLibrary.DAL): the colour, quality, scaling and gamut groups, and the driver's media
// service that keeps the current settings and the media profiles (four presets and the user's
// own, stored per name) in the fake machine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ServiceLibrary
{
    public class CheckBoxFeature : ICloneable
    {
        public bool bEnabled;
        public bool bDefault;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class SliderFeature : ICloneable
    {
        public double fValue;
        public double fMin;
        public double fMax;
        public double fStep;
        public double fDefault;

        internal SliderFeature(double defaultValue, double min, double max, double step)
        {
            fValue = fDefault = defaultValue;
            fMin = min;
            fMax = max;
            fStep = step;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>A group of check boxes and sliders; Clone copies every one of them.</summary>
    public abstract class MediaGroup : ICloneable
    {
        public object Clone()
        {
            object copy = MemberwiseClone();
            foreach (FieldInfo field in GetType().GetFields())
                field.SetValue(copy, ((ICloneable)field.GetValue(this)).Clone());
            return copy;
        }

        /// <summary>Takes copies of all of source's check boxes and sliders.</summary>
        internal void TakeAllOf(MediaGroup source)
        {
            foreach (FieldInfo field in GetType().GetFields())
                field.SetValue(this, ((ICloneable)field.GetValue(source)).Clone());
        }

        /// <summary>Takes the values and on/off states of source, keeping this group's ranges.</summary>
        internal void TakeValuesOf(MediaGroup source)
        {
            foreach (FieldInfo field in GetType().GetFields())
            {
                object mine = field.GetValue(this), theirs = field.GetValue(source);
                if (mine is SliderFeature slider)
                    slider.fValue = Math.Max(slider.fMin, Math.Min(slider.fMax, ((SliderFeature)theirs).fValue));
                else
                    ((CheckBoxFeature)mine).bEnabled = ((CheckBoxFeature)theirs).bEnabled;
            }
        }
    }

    public class SrvMediaData
    {
        public videoColor cColor = new videoColor();
        public videoQuality cQuality = new videoQuality();
        public videoScaling cScaling = new videoScaling();
        public videoGamut cGamut = new videoGamut();

        /// <summary>Colour (ProcAmp): brightness -100..100, contrast 0..10, hue -180..180, saturation 0..10.</summary>
        public class videoColor : MediaGroup
        {
            public CheckBoxFeature cbVideoColor = new CheckBoxFeature();
            public CheckBoxFeature cbTotalColorCorrection = new CheckBoxFeature();
            public SliderFeature sdBrightness = new SliderFeature(0, -100, 100, 1);
            public SliderFeature sdContrast = new SliderFeature(1, 0, 10, 0.01);
            public SliderFeature sdHue = new SliderFeature(0, -180, 180, 1);
            public SliderFeature sdSaturation = new SliderFeature(1, 0, 10, 0.01);
            public SliderFeature sdRed = new SliderFeature(50, 0, 100, 1);
            public SliderFeature sdGreen = new SliderFeature(50, 0, 100, 1);
            public SliderFeature sdBlue = new SliderFeature(50, 0, 100, 1);
            public SliderFeature sdMagenta = new SliderFeature(50, 0, 100, 1);
            public SliderFeature sdYellow = new SliderFeature(50, 0, 100, 1);
            public SliderFeature sdCyan = new SliderFeature(50, 0, 100, 1);
        }

        public class videoQuality : MediaGroup
        {
            public CheckBoxFeature cbAutoContrastEnhancement = new CheckBoxFeature();
            public CheckBoxFeature cbFilmModeDetection = new CheckBoxFeature();
            public CheckBoxFeature cbNoiseReduction = new CheckBoxFeature();
            public CheckBoxFeature cbOptimalSharpness = new CheckBoxFeature();
            public CheckBoxFeature cbSkinToneEnhancement = new CheckBoxFeature();
            public CheckBoxFeature cbSharpness = new CheckBoxFeature();
            public CheckBoxFeature cbDenoiseAutoDetect = new CheckBoxFeature();
            public SliderFeature sdDenoiseLuma = new SliderFeature(0, 0, 64, 1);
            public SliderFeature sdDenoiseLumaAndChroma = new SliderFeature(0, 0, 64, 1);
            public SliderFeature sdSharpness = new SliderFeature(0, 0, 100, 1);
            public SliderFeature sdSkinTone = new SliderFeature(0, 0, 9, 1);
        }

        public class videoScaling : MediaGroup
        {
            public CheckBoxFeature cbNLAS = new CheckBoxFeature();
            public SliderFeature sdHLinearRegion = new SliderFeature(0, 0, 100, 1);
            public SliderFeature sdNonLinearCrop = new SliderFeature(0, 0, 100, 1);
            public SliderFeature sdVerticalCrop = new SliderFeature(0, 0, 100, 1);
        }

        public class videoGamut : MediaGroup
        {
        }

        internal SrvMediaData Copy()
        {
            return new SrvMediaData
            {
                cColor = (videoColor)cColor.Clone(),
                cQuality = (videoQuality)cQuality.Clone(),
                cScaling = (videoScaling)cScaling.Clone(),
                cGamut = (videoGamut)cGamut.Clone()
            };
        }
    }
}

namespace ServiceLibrary.DAL
{
    /// <summary>
    /// The driver's media service. Get* fill the caller's object; the Set*, New, Rename and
    /// Delete calls return false when refused. Preset (system) profiles are read-only.
    /// </summary>
    public static class MediaService
    {
        /// <summary>The current colour settings, with their ranges and defaults.</summary>
        public static bool GetColor(SrvMediaData.videoColor color)
        {
            color.TakeAllOf(FakeDriver.Media.cColor);
            return true;
        }

        /// <summary>Applies the values and on/off states of color (clamped to the driver's ranges).</summary>
        public static bool SetColor(SrvMediaData.videoColor color)
        {
            FakeDriver.Media.cColor.TakeValuesOf(color);
            return true;
        }

        /// <summary>The current settings of all four groups.</summary>
        public static bool GetMediaData(SrvMediaData data)
        {
            Fill(data, FakeDriver.Media);
            return true;
        }

        public static bool GetProfileNames(ref string[] userProfiles, ref string[] systemProfiles)
        {
            userProfiles = FakeDriver.UserProfileNames.ToArray();
            systemProfiles = (string[])FakeDriver.SystemProfileNames.Clone();
            return true;
        }

        public static bool GetProfile(string name, SrvMediaData data)
        {
            SrvMediaData stored;
            if (name == null || !FakeDriver.Profiles.TryGetValue(name, out stored))
                return false;
            Fill(data, stored);
            return true;
        }

        static void Fill(SrvMediaData data, SrvMediaData from)
        {
            SrvMediaData copy = from.Copy();
            data.cColor = copy.cColor;
            data.cQuality = copy.cQuality;
            data.cScaling = copy.cScaling;
            data.cGamut = copy.cGamut;
        }

        /// <summary>Stores a new user profile; false when the name is taken.</summary>
        public static bool NewProfile(string name, SrvMediaData data)
        {
            if (string.IsNullOrEmpty(name) || FakeDriver.Profiles.ContainsKey(name))
                return false;
            FakeDriver.UserProfileNames.Add(name);
            FakeDriver.Profiles[name] = data.Copy();
            return true;
        }

        /// <summary>Overwrites an existing user profile.</summary>
        public static bool SetProfile(string name, SrvMediaData data)
        {
            if (!FakeDriver.UserProfileNames.Contains(name))
                return false;
            FakeDriver.Profiles[name] = data.Copy();
            return true;
        }

        /// <summary>Renames a user profile, replacing a user profile that already has the new name.</summary>
        public static bool RenameProfile(string name, string newName)
        {
            if (!FakeDriver.UserProfileNames.Contains(name) || string.IsNullOrEmpty(newName) || Array.IndexOf(FakeDriver.SystemProfileNames, newName) >= 0)
                return false;
            SrvMediaData data = FakeDriver.Profiles[name];
            if (newName != name && FakeDriver.UserProfileNames.Remove(newName))
                FakeDriver.Profiles.Remove(newName);
            FakeDriver.Profiles.Remove(name);
            FakeDriver.UserProfileNames[FakeDriver.UserProfileNames.IndexOf(name)] = newName;
            FakeDriver.Profiles[newName] = data;
            return true;
        }

        public static bool DeleteProfile(string name)
        {
            if (!FakeDriver.UserProfileNames.Remove(name))
                return false;
            FakeDriver.Profiles.Remove(name);
            return true;
        }
    }
}
