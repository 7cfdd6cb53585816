/*
 * Declares the headset interface's fifteen callbacks, their delegates and the event interface that
 * names its provider. Nothing in the code gives these callbacks' parameters; they were chosen
 * plainly from the names: a call id, route, number or digits where a request carries one, the
 * address and new state for a connection change, and the phone book, first entry and count for
 * phone-book reads. Requests with nothing to name take no arguments.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// Fifteen callbacks of a COM dispatch source, each given dispatch id 1 to 15 in declaration
    /// order. Each callback has a delegate with matching parameters and a same-named event on
    /// _IBtwHeadsetIfEvents_Event. The attribute on that interface names
    /// _IBtwHeadsetIfEvents_EventProvider. That provider's add accessors advise one sink helper per
    /// handler on a single shared connection point and store the handler in the helper field named
    /// after the event.
    /// </summary>
    [ComImport]
    [Guid("B859B348-5D09-4138-9E0F-EAA14EA9AA3F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _IBtwHeadsetIfEvents
    {
        /// <summary>
        /// The source invokes these methods by id through IDispatch, not by name. Renaming a method
        /// therefore leaves calls unchanged, but renumbering one changes which callback a given
        /// call from the source reaches.
        /// </summary>
        [DispId(1)]
        void AcceptPhone(int nCallId);
        [DispId(2)]
        void SetAudioRouting(int nRoute);
        [DispId(3)]
        void Call(string szNumber);
        [DispId(4)]
        void DisconnectAllCalls();
        [DispId(5)]
        void SendDTMF(string szDigits);
        [DispId(6)]
        void SetCallHold(int nAction, int nCallId);
        [DispId(7)]
        void GetSubscriberNumber();
        [DispId(8)]
        void GetNetStatus();
        [DispId(9)]
        void HeadsetConnectionStateChanged(object remoteAddr, int nState);
        [DispId(10)]
        void GetCurrentCalls();
        [DispId(11)]
        void GetNetworkOperator();
        [DispId(12)]
        void GetPhoneBookCount(int nPhoneBook);
        [DispId(13)]
        void GetPhoneBookContacts(int nPhoneBook, int nFirst, int nCount);
        [DispId(14)]
        void GetPhoneBookSpeedDials(int nFirst, int nCount);
        [DispId(15)]
        void GetPhoneBookLogs(int nLogType, int nFirst, int nCount);
    }

    /// <summary>
    /// Each delegate's parameter list equals its callback's, and the provider stores a value of
    /// this type in the sink helper field for that event, one helper per subscription.
    /// </summary>
    public delegate void _IBtwHeadsetIfEvents_AcceptPhoneEventHandler(int nCallId);
    public delegate void _IBtwHeadsetIfEvents_SetAudioRoutingEventHandler(int nRoute);
    public delegate void _IBtwHeadsetIfEvents_CallEventHandler(string szNumber);
    public delegate void _IBtwHeadsetIfEvents_DisconnectAllCallsEventHandler();
    public delegate void _IBtwHeadsetIfEvents_SendDTMFEventHandler(string szDigits);
    public delegate void _IBtwHeadsetIfEvents_SetCallHoldEventHandler(int nAction, int nCallId);
    public delegate void _IBtwHeadsetIfEvents_GetSubscriberNumberEventHandler();
    public delegate void _IBtwHeadsetIfEvents_GetNetStatusEventHandler();
    public delegate void _IBtwHeadsetIfEvents_HeadsetConnectionStateChangedEventHandler(object remoteAddr, int nState);
    public delegate void _IBtwHeadsetIfEvents_GetCurrentCallsEventHandler();
    public delegate void _IBtwHeadsetIfEvents_GetNetworkOperatorEventHandler();
    public delegate void _IBtwHeadsetIfEvents_GetPhoneBookCountEventHandler(int nPhoneBook);
    public delegate void _IBtwHeadsetIfEvents_GetPhoneBookContactsEventHandler(int nPhoneBook, int nFirst, int nCount);
    public delegate void _IBtwHeadsetIfEvents_GetPhoneBookSpeedDialsEventHandler(int nFirst, int nCount);
    public delegate void _IBtwHeadsetIfEvents_GetPhoneBookLogsEventHandler(int nLogType, int nFirst, int nCount);

    /// <summary>
    /// Through this attribute the runtime sends every += and -= on these events to the provider
    /// class, which reaches the source object's connection point; the interface is marked hidden in
    /// the type library and is not COM visible.
    /// </summary>
    [ComEventInterface(typeof(_IBtwHeadsetIfEvents), typeof(_IBtwHeadsetIfEvents_EventProvider))]
    [ComVisible(false)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _IBtwHeadsetIfEvents_Event
    {
        /// <summary>
        /// Event names repeat the callback names, and the provider's remove for an event compares
        /// only that event's helper field, so the same handler attached to two events must be
        /// removed from each.
        /// </summary>
        event _IBtwHeadsetIfEvents_AcceptPhoneEventHandler AcceptPhone;
        event _IBtwHeadsetIfEvents_SetAudioRoutingEventHandler SetAudioRouting;
        event _IBtwHeadsetIfEvents_CallEventHandler Call;
        event _IBtwHeadsetIfEvents_DisconnectAllCallsEventHandler DisconnectAllCalls;
        event _IBtwHeadsetIfEvents_SendDTMFEventHandler SendDTMF;
        event _IBtwHeadsetIfEvents_SetCallHoldEventHandler SetCallHold;
        event _IBtwHeadsetIfEvents_GetSubscriberNumberEventHandler GetSubscriberNumber;
        event _IBtwHeadsetIfEvents_GetNetStatusEventHandler GetNetStatus;
        event _IBtwHeadsetIfEvents_HeadsetConnectionStateChangedEventHandler HeadsetConnectionStateChanged;
        event _IBtwHeadsetIfEvents_GetCurrentCallsEventHandler GetCurrentCalls;
        event _IBtwHeadsetIfEvents_GetNetworkOperatorEventHandler GetNetworkOperator;
        event _IBtwHeadsetIfEvents_GetPhoneBookCountEventHandler GetPhoneBookCount;
        event _IBtwHeadsetIfEvents_GetPhoneBookContactsEventHandler GetPhoneBookContacts;
        event _IBtwHeadsetIfEvents_GetPhoneBookSpeedDialsEventHandler GetPhoneBookSpeedDials;
        event _IBtwHeadsetIfEvents_GetPhoneBookLogsEventHandler GetPhoneBookLogs;
    }
}
