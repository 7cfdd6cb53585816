/*
 * Connects handlers for the four audio-gateway events to the event source, on the pattern of the
 * headset-profile provider: the first add looks up the connection point by the interface's IID,
 * every add advises its own _IBTHAGApiEvents_SinkHelper and keeps its cookie, a remove unadvises
 * the first helper holding an equal delegate, and the last remove releases the connection point.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BTSTACKSERVERLib
{
    internal sealed partial class _IBTHAGApiEvents_EventProvider : _IBTHAGApiEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly. Once the source is collected, Target is null and Init's call on it throws
        /// NullReferenceException.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Holds one helper per added handler. It is null until the first add and again after the
        /// last remove or Finalize.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _IBTHAGApiEvents_EventProvider(object connectionPointContainer)
        {
            // The cast throws InvalidCastException at construction if the source is not a
            // connection-point container.
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // The IID chosen for _IBTHAGApiEvents (see its declaration).
            Guid eventsGuid = new Guid("318E316F-A112-498D-AC1A-D2DBFCF5C0C0");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            // Both fields change from null to set together, which is how the other methods read
            // them.
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        private void AddSinkHelper(Action<_IBTHAGApiEvents_SinkHelper> assign)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IBTHAGApiEvents_SinkHelper helper = new _IBTHAGApiEvents_SinkHelper();
                int cookie = 0;
                // If Advise throws, no helper is stored, but a connection point that Init has just
                // found stays held with an empty list.
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // assign sets the single delegate field that belongs to the event being added.
                assign(helper);
                m_aEventSinkHelpers.Add(helper);
            }
        }

        private void RemoveSinkHelper(Func<_IBTHAGApiEvents_SinkHelper, Delegate> select, Delegate handler)
        {
            lock (this)
            {
                // A remove before any add, or after Finalize, is ignored.
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _IBTHAGApiEvents_SinkHelper helper = (_IBTHAGApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                    Delegate current = select(helper);
                    // Delegate.Equals matches the same method on the same target, so a separately
                    // created but equal delegate still removes the helper. A handler added twice
                    // has two helpers, and each remove takes the first one found.
                    if (current != null && current.Equals(handler))
                    {
                        // The break below stops the loop at once, so it never reads past the
                        // shortened list.
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // count predates RemoveAt, so 1 means the list is now empty.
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

        public event _IBTHAGApiEvents_StateChangeEventHandler StateChange
        {
            // Each add makes a new helper and a new Advise, even for a handler that is already
            // added.
            add { AddSinkHelper(helper => helper.m_StateChangeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_StateChangeDelegate, value); }
        }

        public event _IBTHAGApiEvents_ConnectRequestEventHandler ConnectRequest
        {
            add { AddSinkHelper(helper => helper.m_ConnectRequestDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_ConnectRequestDelegate, value); }
        }

        public event _IBTHAGApiEvents_VRStateChangeEventHandler VRStateChange
        {
            add { AddSinkHelper(helper => helper.m_VRStateChangeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_VRStateChangeDelegate, value); }
        }

        public event _IBTHAGApiEvents_AVStreamingChangeEventHandler AVStreamingChange
        {
            add { AddSinkHelper(helper => helper.m_AVStreamingChangeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_AVStreamingChangeDelegate, value); }
        }

        public void Dispose()
        {
            // Unadvises every helper still listed and releases the connection point.
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
