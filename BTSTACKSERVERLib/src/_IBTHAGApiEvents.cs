/*
 * Declares the audio-gateway callback interface, its delegates and the event interface whose
 * provider creates _IBTHAGApiEvents_SinkHelper. No IID for this interface appears in the code: the
 * one below was chosen for it and must be replaced by the server's own to reach a real source.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    [ComImport]
    [Guid("318E316F-A112-498D-AC1A-D2DBFCF5C0C0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBTHAGApiEvents
    {
        [DispId(1)]
        void StateChange(object newState, object localAddr, object remoteAddr, int nAuthValue, int nNapValue);
        [DispId(2)]
        void ConnectRequest(object localAddr, object remoteAddr, object newState);
        [DispId(3)]
        void VRStateChange(object localAddr, int stateVRId, object newState);
        [DispId(4)]
        void AVStreamingChange(int stateAVStreaming);
    }

    public delegate void _IBTHAGApiEvents_StateChangeEventHandler(object newState, object localAddr, object remoteAddr, int nAuthValue, int nNapValue);
    public delegate void _IBTHAGApiEvents_ConnectRequestEventHandler(object localAddr, object remoteAddr, object newState);
    public delegate void _IBTHAGApiEvents_VRStateChangeEventHandler(object localAddr, int stateVRId, object newState);
    public delegate void _IBTHAGApiEvents_AVStreamingChangeEventHandler(int stateAVStreaming);

    [ComEventInterface(typeof(_IBTHAGApiEvents), typeof(_IBTHAGApiEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBTHAGApiEvents_Event
    {
        event _IBTHAGApiEvents_StateChangeEventHandler StateChange;
        event _IBTHAGApiEvents_ConnectRequestEventHandler ConnectRequest;
        event _IBTHAGApiEvents_VRStateChangeEventHandler VRStateChange;
        event _IBTHAGApiEvents_AVStreamingChangeEventHandler AVStreamingChange;
    }
}
