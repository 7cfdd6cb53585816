/*
 * Receives data-request calls from the COM event source and passes them to one stored delegate,
 * doing nothing when none is set. The provider creates one instance per handler and keeps its
 * connection cookie in m_dwCookie.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class _IBTOPPDataCallbackEvents_SinkHelper : _IBTOPPDataCallbackEvents
    {
        public _IBTOPPDataCallbackEvents_OnDataRequestEventHandler m_OnDataRequestDelegate;
        public int m_dwCookie;

        internal _IBTOPPDataCallbackEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnDataRequestDelegate = null;
        }

        public void OnDataRequest(int id, object data, string text, int value)
        {
            if (m_OnDataRequestDelegate != null)
            {
                m_OnDataRequestDelegate(id, data, text, value);
            }
        }
    }
}
