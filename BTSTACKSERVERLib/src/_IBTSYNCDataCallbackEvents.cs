/*
 * Declares the synchronisation data-callback interface, its one delegate and the event interface
 * that names its provider.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// A COM dispatch source with one callback; its delegate copies the callback's parameters, and
    /// the event interface's attribute names the provider type that turns += and -= into
    /// subscriptions.
    /// </summary>
    [ComImport]
    [Guid("A7ABCF2E-9E17-46A4-BD24-A8523C9A0123")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBTSYNCDataCallbackEvents
    {
        /// <summary>
        /// Calls arrive through IDispatch by this id, not by name, so it must stay 1 to match the
        /// source.
        /// </summary>
        [DispId(1)]
        void OnDataRequest(int dwRequest, object varData, string szName, int dwFlags);
    }

    public delegate void _IBTSYNCDataCallbackEvents_OnDataRequestEventHandler(int dwRequest, object varData, string szName, int dwFlags);

    [ComEventInterface(typeof(_IBTSYNCDataCallbackEvents), typeof(_IBTSYNCDataCallbackEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBTSYNCDataCallbackEvents_Event
    {
        event _IBTSYNCDataCallbackEvents_OnDataRequestEventHandler OnDataRequest;
    }
}
