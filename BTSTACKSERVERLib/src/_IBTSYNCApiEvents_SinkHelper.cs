/*
 * Implements the synchronisation event interface as a COM-visible sink. It holds one optional
 * delegate per event and forwards each call with its arguments unchanged. Any event whose delegate
 * is null is ignored.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// ClassInterfaceType.None exposes only the implemented event interface to COM, and FHidden
    /// keeps the class out of type-library browsing.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(true)]
    public sealed class _IBTSYNCApiEvents_SinkHelper : _IBTSYNCApiEvents
    {
        public _IBTSYNCApiEvents_OnSynchronizeEventHandler m_OnSynchronizeDelegate;
        public _IBTSYNCApiEvents_OnProgressEventHandler m_OnProgressDelegate;
        public _IBTSYNCApiEvents_OnAbortEventHandler m_OnAbortDelegate;
        public _IBTSYNCApiEvents_OnObjectEventHandler m_OnObjectDelegate;
        /// <summary>
        /// Zero until whoever advises this helper stores the cookie returned by Advise; the same
        /// value is needed to unadvise it.
        /// </summary>
        public int m_dwCookie;

        internal _IBTSYNCApiEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnSynchronizeDelegate = null;
            m_OnProgressDelegate = null;
            m_OnAbortDelegate = null;
            m_OnObjectDelegate = null;
        }

        public void OnSynchronize(object source, int status)
        {
            if (m_OnSynchronizeDelegate != null)
            {
                m_OnSynchronizeDelegate(source, status);
            }
        }

        public void OnProgress(object source, int param1, int param2, int param3, int param4)
        {
            if (m_OnProgressDelegate != null)
            {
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

        public void OnObject(object source, int param1, int param2, string text)
        {
            if (m_OnObjectDelegate != null)
            {
                m_OnObjectDelegate(source, param1, param2, text);
            }
        }
    }
}
