/*
 * Forwards data-request callbacks from a COM connection point to managed handlers. The sink helper
 * is the COM-visible object the source calls, and it passes each OnDataRequest straight to the one
 * delegate it holds. The event provider gives every added handler its own helper and Advise
 * cookie, keeps the helpers in a list under a lock, and releases the connection point once the
 * last handler is removed.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// ClassInterface None exposes only the implemented callback interface to COM, and ComVisible
    /// lets the helper be handed to Advise as a sink.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(true)]
    public sealed class _IBTSYNCDataCallbackEvents_SinkHelper : _IBTSYNCDataCallbackEvents
    {
        public _IBTSYNCDataCallbackEvents_OnDataRequestEventHandler m_OnDataRequestDelegate;
        /// <summary>
        /// Cookie returned by Advise, kept so the provider can Unadvise exactly this sink later.
        /// </summary>
        public int m_dwCookie;

        internal _IBTSYNCDataCallbackEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnDataRequestDelegate = null;
        }

        public void OnDataRequest(int dwRequest, object varData, string szName, int dwFlags)
        {
            // Advise runs before the delegate is stored, so a callback can reach a helper whose
            // delegate is still null; such a call is ignored instead of throwing.
            if (m_OnDataRequestDelegate != null)
            {
                m_OnDataRequestDelegate(dwRequest, varData, szName, dwFlags);
            }
        }
    }

    internal sealed partial class _IBTSYNCDataCallbackEvents_EventProvider : _IBTSYNCDataCallbackEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly so the provider does not by itself keep the event source alive.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _IBTSYNCDataCallbackEvents_EventProvider(object connectionPointContainer)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // The connection point is looked up on the first add rather than in the constructor,
            // and again after a full release.
            Guid eventsGuid = new Guid("A7ABCF2E-9E17-46A4-BD24-A8523C9A0123");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        public event _IBTSYNCDataCallbackEvents_OnDataRequestEventHandler OnDataRequest
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IBTSYNCDataCallbackEvents_SinkHelper helper = new _IBTSYNCDataCallbackEvents_SinkHelper();
                    int cookie = 0;
                    // If Advise throws, the helper never reaches the list, and earlier
                    // subscriptions stay as they were.
                    m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_OnDataRequestDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    // Removing before any add, or after the last handler was removed, changes
                    // nothing.
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IBTSYNCDataCallbackEvents_SinkHelper helper = (_IBTSYNCDataCallbackEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate equality compares target and method, so removing a handler that
                        // was never added leaves everything untouched.
                        if (helper.m_OnDataRequestDelegate != null && helper.m_OnDataRequestDelegate.Equals(value))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // count is the size before RemoveAt, so 1 means the list just became
                            // empty. The connection point is then released and both fields are
                            // nulled, making the next add run Init.
                            if (count <= 1)
                            {
                                if (Marshal.IsComObject(m_ConnectionPoint))
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                }
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls the ordinary Finalize method of the other part; the class has no destructor, so
        /// the runtime never calls it and SuppressFinalize has nothing to stop.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
