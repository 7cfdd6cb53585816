/*
 * Declares the synchronisation callback interface, its four delegates and the event interface that
 * names its provider.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// The synchronisation provider passes this same Guid to FindConnectionPoint, so the two must
    /// stay equal.
    /// </summary>
    [ComImport]
    [Guid("E313EAEB-CB42-4C24-82BC-460F5E13208B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBTSYNCApiEvents
    {
        [DispId(1)]
        void OnSynchronize(object source, int status);
        /// <summary>
        /// Has the same shape as the push-service OnProgress, but the two delegate types are
        /// separate and cannot be assigned to each other.
        /// </summary>
        [DispId(2)]
        void OnProgress(object source, int param1, int param2, int param3, int param4);
        [DispId(3)]
        void OnAbort(int status);
        [DispId(4)]
        void OnObject(object source, int param1, int param2, string text);
    }

    /// <summary>
    /// Each delegate mirrors its callback's parameters one for one, so a sink can forward a call
    /// without changing it.
    /// </summary>
    public delegate void _IBTSYNCApiEvents_OnSynchronizeEventHandler(object source, int status);
    public delegate void _IBTSYNCApiEvents_OnProgressEventHandler(object source, int param1, int param2, int param3, int param4);
    public delegate void _IBTSYNCApiEvents_OnAbortEventHandler(int status);
    public delegate void _IBTSYNCApiEvents_OnObjectEventHandler(object source, int param1, int param2, string text);

    /// <summary>
    /// Binds this event interface to its source interface and to _IBTSYNCApiEvents_EventProvider,
    /// which carries out add and remove.
    /// </summary>
    [ComEventInterface(typeof(_IBTSYNCApiEvents), typeof(_IBTSYNCApiEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBTSYNCApiEvents_Event
    {
        event _IBTSYNCApiEvents_OnSynchronizeEventHandler OnSynchronize;
        event _IBTSYNCApiEvents_OnProgressEventHandler OnProgress;
        event _IBTSYNCApiEvents_OnAbortEventHandler OnAbort;
        event _IBTSYNCApiEvents_OnObjectEventHandler OnObject;
    }
}
