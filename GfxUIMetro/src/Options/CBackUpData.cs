/*
 * Groups settings objects into two field-only holders: one pairs information and hot-key settings,
 * the other keeps a system configuration, a topology, and four-slot arrays of checkbox features
 * and isXvycc flags.
 */
using GfxSrvcWin8;
using ServiceLibrary;

namespace GfxUIMetro.Options
{
    public class Builder
    {
        public CInformation infoSettings = new CInformation();
        public HotKeySettings hkeySettings = new HotKeySettings();
    }

    public class CBackUpDisplayData
    {
        public CSystemConfig BackUpSysConfig = new CSystemConfig();
        public CTopology BackupTopology = new CTopology();
        public CheckBoxFeature[] MBMSettings = new CheckBoxFeature[4];
        public CheckBoxFeature[] COLORIMETRYSettings = new CheckBoxFeature[4];
        public bool[] isXvycc = new bool[4];
        /// <summary>
        /// Fills every one of the four slots in both feature arrays, so none is null after
        /// construction; the loop bound must match the array sizes.
        /// </summary>
        public CBackUpDisplayData()
        {
            for (int nIndex = 0; nIndex < 4; nIndex++)
            {
                MBMSettings[nIndex] = new CheckBoxFeature();
                COLORIMETRYSettings[nIndex] = new CheckBoxFeature();
                isXvycc[nIndex] = false;
            }
        }
    }
}
