/*
 * Declares the headset-profile callback interface that the event source calls, one delegate per
 * callback, and the event interface that subscribers use. ComEventInterface names the provider
 * that joins the two, so the runtime's COM event binding can create it for a source object.
 * Dispatch IDs are not given anywhere in the code; they are numbered from 1 in declaration order,
 * here and in the other callback interfaces.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    [ComImport]
    [Guid("52BC8164-14DB-47EF-A8E5-3F48D2F2CB7B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBTHSPApiEvents
    {
        [DispId(1)]
        void StateChange(object newState, object localAddr, object remoteAddr, int nAuthValue, int nNapValue);
        [DispId(2)]
        void ConnectRequest(object localAddr, object remoteAddr, object newState, int nCookie);
        [DispId(3)]
        void CallStatusChange(int dwNotificationId, int dwCallId, int dwStatusValue1, int dwStatusValue2);
        [DispId(4)]
        void PhoneStatusChange(int dwNotificationId, int dwStatusValue1, int dwStatusValue2, string szServiceName);
    }

    public delegate void _IBTHSPApiEvents_StateChangeEventHandler(object newState, object localAddr, object remoteAddr, int nAuthValue, int nNapValue);
    public delegate void _IBTHSPApiEvents_ConnectRequestEventHandler(object localAddr, object remoteAddr, object newState, int nCookie);
    public delegate void _IBTHSPApiEvents_CallStatusChangeEventHandler(int dwNotificationId, int dwCallId, int dwStatusValue1, int dwStatusValue2);
    public delegate void _IBTHSPApiEvents_PhoneStatusChangeEventHandler(int dwNotificationId, int dwStatusValue1, int dwStatusValue2, string szServiceName);

    [ComEventInterface(typeof(_IBTHSPApiEvents), typeof(_IBTHSPApiEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBTHSPApiEvents_Event
    {
        event _IBTHSPApiEvents_StateChangeEventHandler StateChange;
        event _IBTHSPApiEvents_ConnectRequestEventHandler ConnectRequest;
        event _IBTHSPApiEvents_CallStatusChangeEventHandler CallStatusChange;
        event _IBTHSPApiEvents_PhoneStatusChangeEventHandler PhoneStatusChange;
    }
}
