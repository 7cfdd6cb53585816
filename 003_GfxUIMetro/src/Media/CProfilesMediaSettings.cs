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
        public Object Clone()
        {
            return new CProfilesMediaSettings() { uiProfilePreference = uiProfilePreference, uiVersion = uiVersion };
        }
    }
}
