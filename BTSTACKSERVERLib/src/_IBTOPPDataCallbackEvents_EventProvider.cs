/*
 * Connects handlers for the single data-request event to the data-callback event source through a
 * COM connection point, with one advised sink helper per handler. The advise and unadvise steps
 * are written inline in the accessors, but the lifecycle matches the push-service provider: look
 * up the connection point on the first add, unadvise by cookie on remove, and release it when the
 * last helper is removed.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BTSTACKSERVERLib
{
    internal sealed partial class _IBTOPPDataCallbackEvents_EventProvider : _IBTOPPDataCallbackEvents_Event, IDisposable
    {
        private WeakReference m_wkConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _IBTOPPDataCallbackEvents_EventProvider(object connectionPointContainer)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid eventsGuid = new Guid("23423D81-C492-11D4-9185-0080BD080808");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        public event _IBTOPPDataCallbackEvents_OnDataRequestEventHandler OnDataRequest
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IBTOPPDataCallbackEvents_SinkHelper helper = new _IBTOPPDataCallbackEvents_SinkHelper();
                    int cookie = 0;
                    // The helper is advised before its delegate is assigned; a call arriving in
                    // between reaches OnDataRequest with a null delegate, which the helper
                    // ignores.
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
                    // Nothing is subscribed, so there is nothing to remove.
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IBTOPPDataCallbackEvents_SinkHelper helper = (_IBTOPPDataCallbackEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnDataRequestDelegate != null && helper.m_OnDataRequestDelegate.Equals(value))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // count was read before RemoveAt, so 1 means the list is now empty;
                            // the connection point is then released and both fields are nulled so
                            // the next add runs Init again.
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

        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
