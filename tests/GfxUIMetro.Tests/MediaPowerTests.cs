/*
 * Exercises the media colour, media profile and CABC power settings against a fake driver. Each
 * request object gets a StatesChanged handler, and a request is issued by setting IsServiceReq and
 * then assigning the object to its own *Instance property. In these tests, 1 reads from the driver
 * and 2 writes to it. The tests check results by reading the driver back through fresh objects,
 * and use clones to show that earlier values are kept.
 */
using GfxUIMetro.Media;
using GfxUIMetro.Power;
using ServiceLibrary;
using Xunit;

namespace GfxUIMetro.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so no other test can reset or change
    /// the shared fake driver state partway through a test.
    /// </summary>
    [Collection("FakeDriver")]
    public class MediaPowerTests
    {
        /// <summary>A MediaFunc joined as the Media page joins it (MainWindow.CreateDelegates).</summary>
        static MediaFunc NewMediaFunc()
        {
            // Reset comes first so values written by earlier tests cannot be read back; the backup
            // check in the colour test depends on brightness starting at 0.
            FakeDriver.Reset();
            MediaFunc func = new MediaFunc();
            // All three request objects send their requests to the same callServiceLayer, so
            // media, profile list and profile data share one service path.
            func.m_builder.mediaSettingsInstance.StatesChanged += request => func.callServiceLayer(ref request);
            func.m_builder.profilesList.StatesChanged += request => func.callServiceLayer(ref request);
            func.m_builder.profilesData.StatesChanged += request => func.callServiceLayer(ref request);
            return func;
        }

        /// <summary>
        /// The fields must be filled before ProfilesInstance is assigned, because that assignment
        /// runs the handler, which reads them; newName only matters for a rename.
        /// </summary>
        static void Request(CProfilesData data, Utils.CUI_PROFILE_OPS ops, uint serviceReq, string name, string newName = null)
        {
            data.uiProfileCategory = (uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
            data.uiProfileOps = (uint)ops;
            data.profileName = name;
            data.newProfileName = newName;
            data.IsServiceReq = serviceReq;
            data.ProfilesInstance = data;
        }

        /// <summary>
        /// Assigning the list to itself with request type 1 fills userProfiles with the media user
        /// profile names.
        /// </summary>
        static string[] UserProfiles(MediaFunc func)
        {
            CProfilesList list = func.m_builder.profilesList;
            list.ProfileCategory = Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA;
            list.IsServiceReq = 1;
            list.ProfilesListInstance = list;
            return list.userProfiles;
        }

        [Fact]
        public void ColourIsSetLiveAndTheClonedBackupKeepsTheOldValues()
        {
            MediaFunc func = NewMediaFunc();
            CMediaSettings media = func.m_builder.mediaSettingsInstance;
            media.curService = CMediaSettings.Service.Color;
            media.IsServiceReq = 1;
            media.MediaInstance = media;
            CMediaSettings backup = (CMediaSettings)media.Clone();

            media.cColor.sdBrightness.fValue = 40;
            media.cColor.cbVideoColor.bEnabled = true;
            media.IsServiceReq = 2;
            media.MediaInstance = media;

            // A new object read directly with GetAllMediaInfo bypasses the handler, so it shows
            // what the driver actually stores.
            CMediaSettings current = new CMediaSettings();
            Assert.True(current.GetAllMediaInfo());
            Assert.Equal(40, current.cColor.sdBrightness.fValue);
            Assert.True(current.cColor.cbVideoColor.bEnabled);
            Assert.Equal(0, backup.cColor.sdBrightness.fValue);
            // Handling a request leaves IsServiceReq at 0.
            Assert.Equal(0u, media.IsServiceReq);
        }

        [Fact]
        public void UserProfileIsSavedReadOverwrittenRenamedAndDeleted()
        {
            MediaFunc func = NewMediaFunc();
            CProfilesData data = func.m_builder.profilesData;
            CMediaSettings current = new CMediaSettings();
            current.GetAllMediaInfo();
            current.cColor.sdHue.fValue = 30;
            data.mediaSettings.mediaData.cColor = current.cColor;
            Request(data, Utils.CUI_PROFILE_OPS.PROF_OPS_NEW, 2, "Evening");
            Assert.Equal(new[] { "Evening" }, UserProfiles(func));

            data.mediaSettings.mediaData = new SrvMediaData();
            Request(data, Utils.CUI_PROFILE_OPS.PROF_OPS_GET, 1, "Evening");
            Assert.Equal(30, data.mediaSettings.mediaData.cColor.sdHue.fValue);

            current.cColor.sdHue.fValue = -30;
            data.mediaSettings.mediaData.cColor = current.cColor;
            Request(data, Utils.CUI_PROFILE_OPS.PROF_OPS_SET, 2, "Evening");
            // A rename keeps the profile's contents, so reading "Night" returns the -30 written by
            // SET.
            Request(data, Utils.CUI_PROFILE_OPS.PROF_OPS_RENAME, 2, "Evening", "Night");
            Assert.Equal(new[] { "Night" }, UserProfiles(func));
            Request(data, Utils.CUI_PROFILE_OPS.PROF_OPS_GET, 1, "Night");
            Assert.Equal(-30, data.mediaSettings.mediaData.cColor.sdHue.fValue);
            Assert.Equal(-30, ((CProfilesMediaSettings)data.mediaSettings.Clone()).mediaData.cColor.sdHue.fValue);

            Request(data, Utils.CUI_PROFILE_OPS.PROF_OPS_DELETE, 2, "Night");
            Assert.Empty(UserProfiles(func));
            Assert.Equal(0u, data.IsServiceReq);
        }

        [Fact]
        public void RequestsWithNoHandlerSubscribedDoNothing()
        {
            // Each object is new with no subscriber; the test passes as long as none of these
            // calls throws.
            new CPower().PowerInstance = null;
            new CMediaSettings().MediaInstance = null;
            new CProfilesData().ProfilesInstance = null;
            new CProfilesList().ProfilesListInstance = null;
            new GfxUIMetro.Display.ColorUtils.DisplaySettings().DisplayInstance = null;
            new GfxUIMetro.Display.GfxICommand().Execute(null);
        }

        [Fact]
        public void PreviewColourConversionTakesBlackGreyAndWhiteToYuvAndBack()
        {
            BitmapColor[,] pixels =
            {
                { new BitmapColor { lR = 0, lG = 0, lB = 0 } },
                { new BitmapColor { lR = 128, lG = 128, lB = 128 } },
                { new BitmapColor { lR = 255, lG = 255, lB = 255 } }
            };
            // Dimensions 3 and 1 match the array, which is indexed as pixels[i, 0].
            MediaUtils.SetWidthAndHeight(3, 1);

            MediaUtils.PerformCSC(pixels, true);
            // Black maps to limited-range luma 16 and white to 235, with both chroma values at 128
            // because grey has no colour.
            Assert.Equal(new long[] { 16, 128, 128 }, new[] { pixels[0, 0].lY, pixels[0, 0].lU, pixels[0, 0].lV });
            Assert.Equal(new long[] { 235, 128, 128 }, new[] { pixels[2, 0].lY, pixels[2, 0].lU, pixels[2, 0].lV });

            // Setting RGB to -1 makes the back conversion prove it writes every channel. Assigning
            // to the loop variable compiles only because BitmapColor is a reference type.
            foreach (BitmapColor pixel in pixels)
                pixel.lR = pixel.lG = pixel.lB = -1;
            MediaUtils.PerformCSC(pixels, false);
            // Black, grey and white return to 0, 128 and 255.
            Assert.Equal(new long[] { 0, 128, 255 }, new[] { pixels[0, 0].lR, pixels[1, 0].lG, pixels[2, 0].lB });
        }

        [Fact]
        public void CabcIsSetThroughCPowerAndRevertedThroughTheBackupClone()
        {
            FakeDriver.Reset();
            // The handler's GET writes into cabc and its SET reads from it, so this local stands
            // in for the value held by the power object.
            bool cabc = false;
            CPower power = new CPower();
            power.StatesChanged += request =>
            {
                CPower cPower = (CPower)request;
                if ((uint)CPower.ServiceGetSet.CPOWERSERV_GET == cPower.IsServiceReq)
                    cPower.powerInfo.GetCABC(ref cabc);
                else if ((uint)CPower.ServiceGetSet.CPOWERSERV_SET == cPower.IsServiceReq)
                    cPower.powerInfo.SetCABC(cabc);
            };
            power.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_GET;
            power.PowerInstance = power;
            // After a reset, the fake driver reports CABC as on.
            Assert.True(cabc);
            CPower backup = (CPower)power.Clone();

            cabc = false;
            power.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_SET;
            power.PowerInstance = power;
            // Starting at true means that reading false proves GetCABC overwrote it.
            bool driverCabc = true;
            new PowerInfo().GetCABC(ref driverCabc);
            Assert.False(driverCabc);

            // The handler's SET sends cabc, not state from the clone, so cabc is set to the
            // backed-up value before the revert.
            cabc = true;
            CPower revert = (CPower)backup.Clone();
            revert.IsServiceReq = (uint)CPower.ServiceGetSet.CPOWERSERV_SET;
            revert.PowerInstance = revert;
            new PowerInfo().GetCABC(ref driverCabc);
            Assert.True(driverCabc);
        }
    }
}
