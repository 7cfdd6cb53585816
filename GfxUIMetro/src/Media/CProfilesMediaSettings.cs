/*
 * Holds one media profile's settings. Clone returns a new object with its own clones of the color,
 * quality, scaling and gamut parts, while version, preference, preset and changed flags are copied
 * by value.
 */
using System;

using ServiceLibrary;

namespace GfxUIMetro.Media
{
    public class CProfilesMediaSettings: System.ICloneable
    {
        public SrvMediaData mediaData = new SrvMediaData();
        public uint uiVersion;
        public uint uiProfilePreference;
        public bool IsPresetProfile;
        public bool bIsValueChanged = false;
        /// <summary>
        /// Any other members of mediaData take their defaults in the copy, since only these four
        /// parts are set.
        /// </summary>
        public Object Clone()
        {
            SrvMediaData copy = new SrvMediaData() { cColor = (SrvMediaData.videoColor)mediaData.cColor.Clone(), cQuality = (SrvMediaData.videoQuality)mediaData.cQuality.Clone(),
                                                     cScaling = (SrvMediaData.videoScaling)mediaData.cScaling.Clone(), cGamut = (SrvMediaData.videoGamut)mediaData.cGamut.Clone() };
            return new CProfilesMediaSettings() { uiProfilePreference = uiProfilePreference, uiVersion = uiVersion, mediaData = copy,
                                                  IsPresetProfile = IsPresetProfile, bIsValueChanged = bIsValueChanged };
        }
    }
}
