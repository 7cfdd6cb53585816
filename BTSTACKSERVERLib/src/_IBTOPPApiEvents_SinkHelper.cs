/*
 * The COM-visible sink for the push-service callbacks. The provider makes one per added handler and
 * sets one delegate field on it; each callback is passed on unchanged to its own field and does
 * nothing when that field is null.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// With no class interface, COM sees only _IBTOPPApiEvents, and the source calls the sink
    /// through that dispatch interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(true)]
    public sealed class _IBTOPPApiEvents_SinkHelper : _IBTOPPApiEvents
    {
        /// <summary>
        /// The provider sets only one of these nine fields per helper; the others stay null, and
        /// their callbacks return at once.
        /// </summary>
        public _IBTOPPApiEvents_OnPullEventHandler m_OnPullDelegate;
        public _IBTOPPApiEvents_OnPushEventHandler m_OnPushDelegate;
        public _IBTOPPApiEvents_OnExchangeEventHandler m_OnExchangeDelegate;
        public _IBTOPPApiEvents_OnProgressEventHandler m_OnProgressDelegate;
        public _IBTOPPApiEvents_OnAbortEventHandler m_OnAbortDelegate;
        public _IBTOPPApiEvents_OnOpenEventHandler m_OnOpenDelegate;
        public _IBTOPPApiEvents_OnCloseEventHandler m_OnCloseDelegate;
        public _IBTOPPApiEvents_OnPushExEventHandler m_OnPushExDelegate;
        public _IBTOPPApiEvents_OnSlideShowModeChangedEventHandler m_OnSlideShowModeChangedDelegate;
        /// <summary>
        /// The cookie Advise returned for this helper; it is kept so that Unadvise can name this
        /// sink. It is 0 until the provider sets it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Internal, so only code in this assembly can create sinks.
        /// </summary>
        internal _IBTOPPApiEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnPullDelegate = null;
            m_OnPushDelegate = null;
            m_OnExchangeDelegate = null;
            m_OnProgressDelegate = null;
            m_OnAbortDelegate = null;
            m_OnOpenDelegate = null;
            m_OnCloseDelegate = null;
            m_OnPushExDelegate = null;
            m_OnSlideShowModeChangedDelegate = null;
        }

        public void OnPull(string fileName, int status)
        {
            if (m_OnPullDelegate != null)
            {
                // Runs on whatever thread the COM source calls in on; nothing here moves the call
                // to a UI thread.
                m_OnPullDelegate(fileName, status);
            }
        }

        public void OnPush(string fileName, int status)
        {
            if (m_OnPushDelegate != null)
            {
                // An exception thrown by the handler propagates back into the COM call.
                m_OnPushDelegate(fileName, status);
            }
        }

        public void OnExchange(string fileName, int status)
        {
            if (m_OnExchangeDelegate != null)
            {
                m_OnExchangeDelegate(fileName, status);
            }
        }

        public void OnProgress(object source, int param1, int param2, int param3, int param4)
        {
            if (m_OnProgressDelegate != null)
            {
                // The four numbers pass through unchanged; nothing here gives their meaning.
                m_OnProgressDelegate(source, param1, param2, param3, param4);
            }
        }

        public void OnAbort(int status)
        {
            if (m_OnAbortDelegate != null)
            {
                m_OnAbortDelegate(status);
            }
        }

        public void OnOpen(int status)
        {
            if (m_OnOpenDelegate != null)
            {
                // Open and close each report only a status value.
                m_OnOpenDelegate(status);
            }
        }

        public void OnClose(int status)
        {
            if (m_OnCloseDelegate != null)
            {
                m_OnCloseDelegate(status);
            }
        }

        public void OnPushEx(string fileName, int status, int flags)
        {
            if (m_OnPushExDelegate != null)
            {
                // flags is passed through unchanged, like the file name and status.
                m_OnPushExDelegate(fileName, status, flags);
            }
        }

        public void OnSlideShowModeChanged(int mode)
        {
            if (m_OnSlideShowModeChangedDelegate != null)
            {
                // mode is passed through as the source gives it; it is not checked against a range
                // here.
                m_OnSlideShowModeChangedDelegate(mode);
            }
        }
    }
}
