/*
 * The COM-visible sink for the fifteen headset callbacks. The provider makes one per added handler
 * and sets one delegate field on it; each callback is passed on unchanged to its own field and does
 * nothing when that field is null.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// ClassInterfaceType.None means no class interface is exposed, so COM clients reach an
    /// instance only through the _IBtwHeadsetIfEvents methods it implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(true)]
    public sealed class _IBtwHeadsetIfEvents_SinkHelper : _IBtwHeadsetIfEvents
    {
        /// <summary>
        /// The fields are public so the owning provider can assign and clear them directly. Each
        /// holds at most one delegate, which may be multicast, and it is invoked synchronously on
        /// the thread that made the COM call.
        /// </summary>
        public _IBtwHeadsetIfEvents_AcceptPhoneEventHandler m_AcceptPhoneDelegate;
        public _IBtwHeadsetIfEvents_SetAudioRoutingEventHandler m_SetAudioRoutingDelegate;
        public _IBtwHeadsetIfEvents_CallEventHandler m_CallDelegate;
        public _IBtwHeadsetIfEvents_DisconnectAllCallsEventHandler m_DisconnectAllCallsDelegate;
        public _IBtwHeadsetIfEvents_SendDTMFEventHandler m_SendDTMFDelegate;
        public _IBtwHeadsetIfEvents_SetCallHoldEventHandler m_SetCallHoldDelegate;
        public _IBtwHeadsetIfEvents_GetSubscriberNumberEventHandler m_GetSubscriberNumberDelegate;
        public _IBtwHeadsetIfEvents_GetNetStatusEventHandler m_GetNetStatusDelegate;
        public _IBtwHeadsetIfEvents_HeadsetConnectionStateChangedEventHandler m_HeadsetConnectionStateChangedDelegate;
        public _IBtwHeadsetIfEvents_GetCurrentCallsEventHandler m_GetCurrentCallsDelegate;
        public _IBtwHeadsetIfEvents_GetNetworkOperatorEventHandler m_GetNetworkOperatorDelegate;
        public _IBtwHeadsetIfEvents_GetPhoneBookCountEventHandler m_GetPhoneBookCountDelegate;
        public _IBtwHeadsetIfEvents_GetPhoneBookContactsEventHandler m_GetPhoneBookContactsDelegate;
        public _IBtwHeadsetIfEvents_GetPhoneBookSpeedDialsEventHandler m_GetPhoneBookSpeedDialsDelegate;
        public _IBtwHeadsetIfEvents_GetPhoneBookLogsEventHandler m_GetPhoneBookLogsDelegate;
        public int m_dwCookie;

        /// <summary>
        /// The constructor is internal, so only code in this assembly can create sinks. Every field
        /// starts at zero or null, which leaves each callback inert until a delegate is assigned.
        /// </summary>
        internal _IBtwHeadsetIfEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_AcceptPhoneDelegate = null;
            m_SetAudioRoutingDelegate = null;
            m_CallDelegate = null;
            m_DisconnectAllCallsDelegate = null;
            m_SendDTMFDelegate = null;
            m_SetCallHoldDelegate = null;
            m_GetSubscriberNumberDelegate = null;
            m_GetNetStatusDelegate = null;
            m_HeadsetConnectionStateChangedDelegate = null;
            m_GetCurrentCallsDelegate = null;
            m_GetNetworkOperatorDelegate = null;
            m_GetPhoneBookCountDelegate = null;
            m_GetPhoneBookContactsDelegate = null;
            m_GetPhoneBookSpeedDialsDelegate = null;
            m_GetPhoneBookLogsDelegate = null;
        }

        /// <summary>
        /// Callbacks return void, so no value flows back to the COM caller. An exception thrown by
        /// the delegate propagates out of this method to that caller.
        /// </summary>
        public void AcceptPhone(int nCallId)
        {
            if (m_AcceptPhoneDelegate != null)
            {
                m_AcceptPhoneDelegate(nCallId);
            }
        }

        public void SetAudioRouting(int nRoute)
        {
            if (m_SetAudioRoutingDelegate != null)
            {
                m_SetAudioRoutingDelegate(nRoute);
            }
        }

        /// <summary>
        /// The string is forwarded without a null or empty check, so the handler sees whatever the
        /// COM caller passed.
        /// </summary>
        public void Call(string szNumber)
        {
            if (m_CallDelegate != null)
            {
                m_CallDelegate(szNumber);
            }
        }

        public void DisconnectAllCalls()
        {
            if (m_DisconnectAllCallsDelegate != null)
            {
                m_DisconnectAllCallsDelegate();
            }
        }

        public void SendDTMF(string szDigits)
        {
            if (m_SendDTMFDelegate != null)
            {
                m_SendDTMFDelegate(szDigits);
            }
        }

        /// <summary>
        /// Both arguments keep their order, nAction first and then nCallId, matching the delegate's
        /// parameter list.
        /// </summary>
        public void SetCallHold(int nAction, int nCallId)
        {
            if (m_SetCallHoldDelegate != null)
            {
                m_SetCallHoldDelegate(nAction, nCallId);
            }
        }

        public void GetSubscriberNumber()
        {
            if (m_GetSubscriberNumberDelegate != null)
            {
                m_GetSubscriberNumberDelegate();
            }
        }

        public void GetNetStatus()
        {
            if (m_GetNetStatusDelegate != null)
            {
                m_GetNetStatusDelegate();
            }
        }

        /// <summary>
        /// remoteAddr arrives as an untyped object and is forwarded as is. Nothing here converts or
        /// checks its shape, so interpreting it is left to the handler.
        /// </summary>
        public void HeadsetConnectionStateChanged(object remoteAddr, int nState)
        {
            if (m_HeadsetConnectionStateChangedDelegate != null)
            {
                m_HeadsetConnectionStateChangedDelegate(remoteAddr, nState);
            }
        }

        public void GetCurrentCalls()
        {
            if (m_GetCurrentCallsDelegate != null)
            {
                m_GetCurrentCallsDelegate();
            }
        }

        public void GetNetworkOperator()
        {
            if (m_GetNetworkOperatorDelegate != null)
            {
                m_GetNetworkOperatorDelegate();
            }
        }

        public void GetPhoneBookCount(int nPhoneBook)
        {
            if (m_GetPhoneBookCountDelegate != null)
            {
                m_GetPhoneBookCountDelegate(nPhoneBook);
            }
        }

        /// <summary>
        /// The paging arguments pass through without range checks, so a count of zero or a negative
        /// first index reaches the handler exactly as sent.
        /// </summary>
        public void GetPhoneBookContacts(int nPhoneBook, int nFirst, int nCount)
        {
            if (m_GetPhoneBookContactsDelegate != null)
            {
                m_GetPhoneBookContactsDelegate(nPhoneBook, nFirst, nCount);
            }
        }

        public void GetPhoneBookSpeedDials(int nFirst, int nCount)
        {
            if (m_GetPhoneBookSpeedDialsDelegate != null)
            {
                m_GetPhoneBookSpeedDialsDelegate(nFirst, nCount);
            }
        }

        public void GetPhoneBookLogs(int nLogType, int nFirst, int nCount)
        {
            if (m_GetPhoneBookLogsDelegate != null)
            {
                m_GetPhoneBookLogsDelegate(nLogType, nFirst, nCount);
            }
        }
    }
}
