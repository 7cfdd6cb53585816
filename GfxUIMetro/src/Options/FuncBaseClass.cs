/*
 * Adds a plain stored uint, IsServiceReq, to the visibility-notifying behavior inherited from
 * ApplyAnimationBase.
 */
namespace GfxUIMetro.Options
{
    public class FuncBaseClass : ApplyAnimationBase
    {
        private uint _isServiceReq;
        public uint IsServiceReq
        {
            get { return _isServiceReq; }
            set 
            {
                _isServiceReq = value;
            }
        }
    }
}
