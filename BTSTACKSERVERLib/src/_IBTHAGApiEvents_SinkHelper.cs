/*
 * Acts as the COM sink for the audio-gateway callbacks: connection state, connect request,
 * voice-recognition state and A/V streaming. Each callback is forwarded to its own delegate field
 * and does nothing when that field is null.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// Not given a class interface, so COM sees only the implemented callback interface; visible to
    /// COM so it can be passed to Advise.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(true)]
    public sealed class _IBTHAGApiEvents_SinkHelper : _IBTHAGApiEvents
    {
        public _IBTHAGApiEvents_StateChangeEventHandler m_StateChangeDelegate;
        public _IBTHAGApiEvents_ConnectRequestEventHandler m_ConnectRequestDelegate;
        public _IBTHAGApiEvents_VRStateChangeEventHandler m_VRStateChangeDelegate;
        public _IBTHAGApiEvents_AVStreamingChangeEventHandler m_AVStreamingChangeDelegate;
        /// <summary>
        /// Cookie from Advise; stays zero until the subscriber sets it.
        /// </summary>
        public int m_dwCookie;

        internal _IBTHAGApiEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_StateChangeDelegate = null;
            m_ConnectRequestDelegate = null;
            m_VRStateChangeDelegate = null;
            m_AVStreamingChangeDelegate = null;
        }

        public void StateChange(object newState, object localAddr, object remoteAddr, int nAuthValue, int nNapValue)
        {
            if (m_StateChangeDelegate != null)
            {
                m_StateChangeDelegate(newState, localAddr, remoteAddr, nAuthValue, nNapValue);
            }
        }

        /// <summary>
        /// Unlike the headset interface's ConnectRequest, this one carries no cookie argument, so
        /// only three values are passed on.
        /// </summary>
        public void ConnectRequest(object localAddr, object remoteAddr, object newState)
        {
            if (m_ConnectRequestDelegate != null)
            {
                m_ConnectRequestDelegate(localAddr, remoteAddr, newState);
            }
        }

        public void VRStateChange(object localAddr, int stateVRId, object newState)
        {
            if (m_VRStateChangeDelegate != null)
            {
                m_VRStateChangeDelegate(localAddr, stateVRId, newState);
            }
        }

        public void AVStreamingChange(int stateAVStreaming)
        {
            if (m_AVStreamingChangeDelegate != null)
            {
                m_AVStreamingChangeDelegate(stateAVStreaming);
            }
        }
    }
}
