using System;
using ServiceLibrary;
using ServiceLibrary.DAL;

namespace GfxUIMetro.Media
{
    /// <summary>
    /// Request object of the media service: the four groups of media settings, the service asked
    /// for and the request code (1 = get, 2 = set). Setting MediaInstance raises StatesChanged.
    /// </summary>
    public class CMediaSettings : SrvMediaData, ICloneable
    {
        public enum Service
        {
            Color = 0
        }

        public Service curService;

        private uint _isServiceReq = 0;
        public delegate void StateChangedDelegate(object aService);
        public uint IsServiceReq
        {
            set { _isServiceReq = value; }
            get { return _isServiceReq; }
        }
        public event StateChangedDelegate StatesChanged;
        object _mediaInstance;
        public object MediaInstance
        {
            set
            {
                _mediaInstance = value;
                StatesChanged?.Invoke(_mediaInstance);
            }
        }

        /// <summary>
        /// Fills all four groups with the driver's current media settings.
        /// </summary>
        public bool GetAllMediaInfo()
        {
            return MediaService.GetMediaData(this);
        }

        public object Clone()
        {
            return new CMediaSettings() { curService = curService, IsServiceReq = IsServiceReq, cColor = (videoColor)cColor.Clone(),
                                          cQuality = cQuality, cScaling = cScaling, cGamut = cGamut };
        }
    }
}
