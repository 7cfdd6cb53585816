/*
 * Declares the push-service callback interface, its nine delegates and the event interface that
 * names its provider. Nothing in the code gives these callbacks' parameters: OnProgress and OnAbort
 * take the shapes of the synchronisation interface's callbacks of the same names, and the others
 * were chosen plainly from their names (a file name and a status for a transfer, a status for open
 * and close, a flag word for the extended push, the new mode for the slide show).
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    [ComImport]
    [Guid("4E0DA662-800B-11D4-9A09-0001024873AA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBTOPPApiEvents
    {
        [DispId(1)]
        void OnPull(string fileName, int status);
        [DispId(2)]
        void OnPush(string fileName, int status);
        [DispId(3)]
        void OnExchange(string fileName, int status);
        [DispId(4)]
        void OnProgress(object source, int param1, int param2, int param3, int param4);
        [DispId(5)]
        void OnAbort(int status);
        [DispId(6)]
        void OnOpen(int status);
        [DispId(7)]
        void OnClose(int status);
        [DispId(8)]
        void OnPushEx(string fileName, int status, int flags);
        [DispId(9)]
        void OnSlideShowModeChanged(int mode);
    }

    public delegate void _IBTOPPApiEvents_OnPullEventHandler(string fileName, int status);
    public delegate void _IBTOPPApiEvents_OnPushEventHandler(string fileName, int status);
    public delegate void _IBTOPPApiEvents_OnExchangeEventHandler(string fileName, int status);
    public delegate void _IBTOPPApiEvents_OnProgressEventHandler(object source, int param1, int param2, int param3, int param4);
    public delegate void _IBTOPPApiEvents_OnAbortEventHandler(int status);
    public delegate void _IBTOPPApiEvents_OnOpenEventHandler(int status);
    public delegate void _IBTOPPApiEvents_OnCloseEventHandler(int status);
    public delegate void _IBTOPPApiEvents_OnPushExEventHandler(string fileName, int status, int flags);
    public delegate void _IBTOPPApiEvents_OnSlideShowModeChangedEventHandler(int mode);

    [ComEventInterface(typeof(_IBTOPPApiEvents), typeof(_IBTOPPApiEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBTOPPApiEvents_Event
    {
        event _IBTOPPApiEvents_OnPullEventHandler OnPull;
        event _IBTOPPApiEvents_OnPushEventHandler OnPush;
        event _IBTOPPApiEvents_OnExchangeEventHandler OnExchange;
        event _IBTOPPApiEvents_OnProgressEventHandler OnProgress;
        event _IBTOPPApiEvents_OnAbortEventHandler OnAbort;
        event _IBTOPPApiEvents_OnOpenEventHandler OnOpen;
        event _IBTOPPApiEvents_OnCloseEventHandler OnClose;
        event _IBTOPPApiEvents_OnPushExEventHandler OnPushEx;
        event _IBTOPPApiEvents_OnSlideShowModeChangedEventHandler OnSlideShowModeChanged;
    }
}
