/*
 * Declares the push-service data-callback interface, its one delegate and the event interface that
 * names its provider.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// The only callback sits at DispId 1. This Guid is the IID a source is asked for when its
    /// connection point is looked up.
    /// </summary>
    [ComImport]
    [Guid("23423D81-C492-11D4-9185-0080BD080808")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBTOPPDataCallbackEvents
    {
        [DispId(1)]
        void OnDataRequest(int id, object data, string text, int value);
    }

    /// <summary>
    /// Has the same parameter list as OnDataRequest, so a sink can pass the call through unchanged.
    /// </summary>
    public delegate void _IBTOPPDataCallbackEvents_OnDataRequestEventHandler(int id, object data, string text, int value);

    [ComEventInterface(typeof(_IBTOPPDataCallbackEvents), typeof(_IBTOPPDataCallbackEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBTOPPDataCallbackEvents_Event
    {
        /// <summary>
        /// Each handler added to this event gets its own advised sink.
        /// </summary>
        event _IBTOPPDataCallbackEvents_OnDataRequestEventHandler OnDataRequest;
    }
}
