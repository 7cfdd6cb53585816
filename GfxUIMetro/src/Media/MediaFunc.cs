/*
 * Routes the Media page's request objects to MediaService calls, and reports whether a driver
 * DWORD flag is set. MediaFunc owns a Builder whose three request objects are reused for every
 * call. A caller fills one of them and sets its request code, and callServiceLayer then picks a
 * private handler by the object's runtime type. Each handler reads or writes through MediaService
 * only for the service, category and operation it checks. Every handler resets the code to 0, so a
 * request that matches nothing is still consumed.
 */
using System;
using ServiceLibrary;
using ServiceLibrary.DAL;

namespace GfxUIMetro.Media
{
    ///***************************************************
    ///<remarks>
    ///Class which deals with the Media colour section and the media profiles
    ///</remarks>
    ///***************************************************
    public class MediaFunc
    {
        //Builder object holds the request objects of the Media page;
        //the page subscribes to their StatesChanged events.
        public Builder m_builder;

        public MediaFunc()
        {
            // The builder is created once per MediaFunc, so all later requests share the same
            // three objects.
            m_builder = new Builder();
        }

        /// <summary>
        /// Returns true only when the driver DWORD SGHide3DandMediaTabs exists and holds 1.
        /// </summary>
        public bool IsATIRendering()
        {
            // Stays false when the key is missing, holds any other value, or the lookup throws,
            // because the catch below swallows every exception.
            bool bHide = false;
            try
            {
                uint reg = 0;//dummy flag to check reg key exists or not
                // reg is only meaningful when the call reports that the key exists, which is why
                // both conditions are tested; a key holding 0 or 2 yields false.
                bool getKeyExist = Settings.GetDriverRegDWORD("SGHide3DandMediaTabs", ref reg, (uint)FeatureVal.GfxValMax);
                if (true == getKeyExist && 1 == reg)
                {
                    bHide = true;
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return bHide;
        }

        #region "Method for Call ServiceLayer based on object type"
        /// <summary>
        /// Sends the request object to the service of its type; the object is changed in place
        /// and its request code (1 = get, 2 = set) is set back to 0.
        /// </summary>
        public object callServiceLayer(ref object aService)
        {
            // The checks are separate ifs, not else-ifs; an object of none of the three types
            // comes back unchanged, with its request code untouched.
            if (aService is CMediaSettings) ServiceMedia(ref aService);
            if (aService is CProfilesList) ServiceProfilesList(ref aService);
            if (aService is CProfilesData) ServiceProfilesData(ref aService);
            return aService;
        }
        #endregion

        private void ServiceMedia(ref object aService)
        {
            CMediaSettings mediaSettings = (CMediaSettings)aService;
            // Only the Color service is handled; any other curService value skips the service call
            // but still clears the request code below.
            if (CMediaSettings.Service.Color == mediaSettings.curService)
            {
                if (1 == mediaSettings.IsServiceReq)
                {
                    MediaService.GetColor(mediaSettings.cColor);
                }
                else if (2 == mediaSettings.IsServiceReq)
                {
                    MediaService.SetColor(mediaSettings.cColor);
                }
            }
            // Cleared on every path, so a request with an unknown code or service is consumed
            // rather than left pending.
            mediaSettings.IsServiceReq = 0;
        }

        private void ServiceProfilesList(ref object aService)
        {
            CProfilesList profilesList = (CProfilesList)aService;
            // The arrays are passed by ref only for a get request in the media category; otherwise
            // the previous lists stay as they were.
            if (1 == profilesList.IsServiceReq && Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA == profilesList.ProfileCategory)
            {
                MediaService.GetProfileNames(ref profilesList.userProfiles, ref profilesList.systemProfiles);
            }
            profilesList.IsServiceReq = 0;
        }

        private void ServiceProfilesData(ref object aService)
        {
            CProfilesData profilesData = (CProfilesData)aService;
            // mediaData is the buffer passed to the get, set and new calls below; rename and
            // delete do not use it.
            SrvMediaData mediaData = profilesData.mediaSettings.mediaData;
            if ((uint)Utils.CUI_PROFILE_CATEGORY.PROF_CATEGORY_MEDIA == profilesData.uiProfileCategory)
            {
                // A get needs code 1 and the GET operation together; code 1 with any other
                // operation makes no call.
                if (1 == profilesData.IsServiceReq && (uint)Utils.CUI_PROFILE_OPS.PROF_OPS_GET == profilesData.uiProfileOps)
                {
                    MediaService.GetProfile(profilesData.profileName, mediaData);
                }
                else if (2 == profilesData.IsServiceReq)
                {
                    // Operations other than the four listed fall through with no call; rename
                    // sends profileName and newProfileName, and delete needs only the name.
                    switch ((Utils.CUI_PROFILE_OPS)profilesData.uiProfileOps)
                    {
                        case Utils.CUI_PROFILE_OPS.PROF_OPS_SET:
                            MediaService.SetProfile(profilesData.profileName, mediaData);
                            break;
                        case Utils.CUI_PROFILE_OPS.PROF_OPS_NEW:
                            MediaService.NewProfile(profilesData.profileName, mediaData);
                            break;
                        case Utils.CUI_PROFILE_OPS.PROF_OPS_RENAME:
                            MediaService.RenameProfile(profilesData.profileName, profilesData.newProfileName);
                            break;
                        case Utils.CUI_PROFILE_OPS.PROF_OPS_DELETE:
                            MediaService.DeleteProfile(profilesData.profileName);
                            break;
                    }
                }
            }
            profilesData.IsServiceReq = 0;
        }
    }

    public class Builder
    {
        public CMediaSettings mediaSettingsInstance = new CMediaSettings();
        public CProfilesList profilesList = new CProfilesList();
        /// <summary>
        /// MediaProfile reuses this single instance for every profile request, so a field set by an
        /// earlier request, such as newProfileName, stays until it is overwritten.
        /// </summary>
        public CProfilesData profilesData = new CProfilesData();
    }
}
