/*
 * Carries a profile query and its result: a category, a valid-only flag, and the user and system
 * profile name arrays. Each assignment to ProfilesListInstance raises StatesChanged with that
 * value, while IsServiceReq is a plain store.
 */
using System;
using ServiceLibrary.HelperClasses;

namespace GfxUIMetro.Media
{
    public class CProfilesList
    {
        public ServiceLibrary.Utils.CUI_PROFILE_CATEGORY ProfileCategory;
        public int bValidProfilesOnly;
        public String[] userProfiles;
        public String[] systemProfiles;

        private uint _isServiceReq = 0;
        public delegate void StateChangedDelegate(object aService);
        public uint IsServiceReq
        {
            set { _isServiceReq = value; }
            get { return _isServiceReq; }
        }
        public event StateChangedDelegate StatesChanged;
        object _profilesListInstance;
        public object ProfilesListInstance
        {
            set
            {
                _profilesListInstance = value;
                StatesChanged?.Invoke(_profilesListInstance);
            }
        }
    }
}
