/*
 * Lets managed code subscribe to the synchronize, progress, abort and object events raised by a
 * COM connection-point source. Each subscription gets its own sink helper, which is advised on the
 * connection point and kept in a list together with its cookie. Unsubscribing finds the helper by
 * its delegate and unadvises it. When the last helper goes, the connection point is released, so
 * the next subscription looks it up again. All list and connection-point access happens under a
 * lock on the provider.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BTSTACKSERVERLib
{
    internal sealed partial class _IBTSYNCApiEvents_EventProvider : _IBTSYNCApiEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly so that this provider alone does not keep the COM event source alive.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Holds one helper per added handler, each with a single delegate and its Advise cookie;
        /// null until the first add and again after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _IBTSYNCApiEvents_EventProvider(object connectionPointContainer)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // FindConnectionPoint returns the connection point for the outgoing interface with
            // this IID; the list is created alongside it, so the two fields go from null to set
            // together.
            Guid eventsGuid = new Guid("E313EAEB-CB42-4C24-82BC-460F5E13208B");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        private void AddSinkHelper(Action<_IBTSYNCApiEvents_SinkHelper> assign)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IBTSYNCApiEvents_SinkHelper helper = new _IBTSYNCApiEvents_SinkHelper();
                int cookie = 0;
                // Advise runs before the helper is stored, so if it throws, the list never holds a
                // helper without a cookie.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                assign(helper);
                m_aEventSinkHelpers.Add(helper);
            }
        }

        private void RemoveSinkHelper(Func<_IBTSYNCApiEvents_SinkHelper, Delegate> select, Delegate handler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _IBTSYNCApiEvents_SinkHelper helper = (_IBTSYNCApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                    Delegate current = select(helper);
                    // Only the field picked by select is compared, and each helper has just one
                    // non-null delegate, so a handler removed from one event never matches a
                    // helper made for another. Adding the same handler twice makes two helpers and
                    // needs two removes.
                    if (current != null && current.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // count was read before RemoveAt, so 1 means the list is now empty.
                        // Example: after two adds, the first remove sees count 2 and keeps the
                        // connection; the second sees count 1, releases it and nulls both fields,
                        // so the next add runs Init again.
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

        public event _IBTSYNCApiEvents_OnSynchronizeEventHandler OnSynchronize
        {
            add { AddSinkHelper(helper => helper.m_OnSynchronizeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_OnSynchronizeDelegate, value); }
        }

        public event _IBTSYNCApiEvents_OnProgressEventHandler OnProgress
        {
            add { AddSinkHelper(helper => helper.m_OnProgressDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_OnProgressDelegate, value); }
        }

        public event _IBTSYNCApiEvents_OnAbortEventHandler OnAbort
        {
            add { AddSinkHelper(helper => helper.m_OnAbortDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_OnAbortDelegate, value); }
        }

        public event _IBTSYNCApiEvents_OnObjectEventHandler OnObject
        {
            add { AddSinkHelper(helper => helper.m_OnObjectDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_OnObjectDelegate, value); }
        }

        public void Dispose()
        {
            // Calls the ordinary Finalize method of the other part; the class has no destructor, so
            // the runtime never runs it and SuppressFinalize has nothing to stop.
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
