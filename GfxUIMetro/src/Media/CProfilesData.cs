/*
 * Holds one profile request for the Media page: category, operation, names and media settings.
 * Assigning ProfilesInstance raises StatesChanged, and the Media window handles that event by
 * passing the object to the service layer.
 */
using System;
using System.Windows.Controls;
using ServiceLibrary.HelperClasses;
using ServiceLibrary;

namespace GfxUIMetro.Media
{
    public class CProfilesData : ICloneable
    {
        public uint uiProfileCategory;
        public uint uiProfileOps;
        public bool bValidProfilesOnly;
        public String profileName;
        public String newProfileName;
        public CProfilesMediaSettings mediaSettings = new CProfilesMediaSettings();
    
        private uint _isServiceReq = 0;
        public delegate void StateChangedDelegate(object aService);
        public uint IsServiceReq
        {
            set { _isServiceReq = value; }
            get { return _isServiceReq; }
        }
        public event StateChangedDelegate StatesChanged;
        object _profilesInstance;
        /// <summary>
        /// Write-only: each assignment, even of the same object, raises StatesChanged with the new
        /// value.
        /// </summary>
        public object ProfilesInstance
        {
            set
            {
                _profilesInstance = value;
                StatesChanged?.Invoke(_profilesInstance);
            }
        }

        private bool _IsModified = false;
        public bool IsModified
        {
            set {
                _IsModified = value;
            }
            get { return _IsModified; }
        }

        public object Clone()
        {
            // Returns a new object with default values; no fields of this one are copied.
            return new CProfilesData();
        }
    }       
}
