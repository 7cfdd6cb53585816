/*
 * Bridges the headset COM callbacks (state change, connect request, call status and phone status)
 * to managed event handlers. The source calls the sink helper, which forwards each callback to its
 * matching delegate field. The event provider creates one helper per added handler, advises it on
 * the connection point found through the weakly held container, and records its cookie. A remove
 * finds that helper by comparing the field for the same event and unadvises it. The connection
 * point is created on the first add and released on the last remove, all under a lock on the
 * provider.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BTSTACKSERVERLib
{
    /// <summary>
    /// Only the implemented callback interface is exposed to COM, and the helper is visible to COM
    /// so it can be passed to Advise.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ComVisible(true)]
    public sealed class _IBTHSPApiEvents_SinkHelper : _IBTHSPApiEvents
    {
        /// <summary>
        /// The provider sets exactly one of these four fields on each helper; the rest stay null,
        /// so their callbacks do nothing on that helper.
        /// </summary>
        public _IBTHSPApiEvents_StateChangeEventHandler m_StateChangeDelegate;
        public _IBTHSPApiEvents_ConnectRequestEventHandler m_ConnectRequestDelegate;
        public _IBTHSPApiEvents_CallStatusChangeEventHandler m_CallStatusChangeDelegate;
        public _IBTHSPApiEvents_PhoneStatusChangeEventHandler m_PhoneStatusChangeDelegate;
        /// <summary>
        /// Cookie from Advise, used by the provider to Unadvise this sink.
        /// </summary>
        public int m_dwCookie;

        internal _IBTHSPApiEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_StateChangeDelegate = null;
            m_ConnectRequestDelegate = null;
            m_CallStatusChangeDelegate = null;
            m_PhoneStatusChangeDelegate = null;
        }

        /// <summary>
        /// Like the other callbacks, this passes its arguments through untouched and does nothing
        /// when the helper was made for another event or its delegate is not yet assigned.
        /// </summary>
        public void StateChange(object newState, object localAddr, object remoteAddr, int nAuthValue, int nNapValue)
        {
            if (m_StateChangeDelegate != null)
            {
                m_StateChangeDelegate(newState, localAddr, remoteAddr, nAuthValue, nNapValue);
            }
        }

        public void ConnectRequest(object localAddr, object remoteAddr, object newState, int nCookie)
        {
            if (m_ConnectRequestDelegate != null)
            {
                m_ConnectRequestDelegate(localAddr, remoteAddr, newState, nCookie);
            }
        }

        public void CallStatusChange(int dwNotificationId, int dwCallId, int dwStatusValue1, int dwStatusValue2)
        {
            if (m_CallStatusChangeDelegate != null)
            {
                m_CallStatusChangeDelegate(dwNotificationId, dwCallId, dwStatusValue1, dwStatusValue2);
            }
        }

        public void PhoneStatusChange(int dwNotificationId, int dwStatusValue1, int dwStatusValue2, string szServiceName)
        {
            if (m_PhoneStatusChangeDelegate != null)
            {
                m_PhoneStatusChangeDelegate(dwNotificationId, dwStatusValue1, dwStatusValue2, szServiceName);
            }
        }
    }

    internal sealed partial class _IBTHSPApiEvents_EventProvider : _IBTHSPApiEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly so the provider does not keep the event source alive.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Holds helpers in add order; null before the first add and after the last remove.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        public _IBTHSPApiEvents_EventProvider(object connectionPointContainer)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // Init runs on the first add and again after the connection point has been released;
            // the IID selects the outgoing interface whose connection point is wanted.
            Guid eventsGuid = new Guid("52BC8164-14DB-47EF-A8E5-3F48D2F2CB7B");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// assign is the event accessor's lambda that stores the handler in its own field. It runs
        /// after Advise, so a failed Advise leaves no listed helper and no half-set one.
        /// </summary>
        private void AddSinkHelper(Action<_IBTHSPApiEvents_SinkHelper> assign)
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                _IBTHSPApiEvents_SinkHelper helper = new _IBTHSPApiEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                assign(helper);
                m_aEventSinkHelpers.Add(helper);
            }
        }

        /// <summary>
        /// select reads the field for the event being removed, so the scan matches only helpers
        /// created by that same event's add.
        /// </summary>
        private void RemoveSinkHelper(Func<_IBTHSPApiEvents_SinkHelper, Delegate> select, Delegate handler)
        {
            lock (this)
            {
                // Nothing to remove before any add or after the last remove.
                if (m_aEventSinkHelpers == null)
                {
                    return;
                }
                int count = m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _IBTHSPApiEvents_SinkHelper helper = (_IBTHSPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                    Delegate current = select(helper);
                    // The first match wins: a handler added twice is held by two helpers and needs
                    // two removes.
                    if (current != null && current.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(i);
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // count predates RemoveAt, so 1 means the list is now empty. For example,
                        // with StateChange and CallStatusChange both added, removing StateChange
                        // sees count 2 and keeps the connection; removing CallStatusChange sees 1,
                        // releases it and nulls both fields.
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

        /// <summary>
        /// Add and remove name the same field, which is what ties a remove back to the helper its
        /// add created.
        /// </summary>
        public event _IBTHSPApiEvents_StateChangeEventHandler StateChange
        {
            add { AddSinkHelper(helper => helper.m_StateChangeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_StateChangeDelegate, value); }
        }

        public event _IBTHSPApiEvents_ConnectRequestEventHandler ConnectRequest
        {
            add { AddSinkHelper(helper => helper.m_ConnectRequestDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_ConnectRequestDelegate, value); }
        }

        public event _IBTHSPApiEvents_CallStatusChangeEventHandler CallStatusChange
        {
            add { AddSinkHelper(helper => helper.m_CallStatusChangeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_CallStatusChangeDelegate, value); }
        }

        public event _IBTHSPApiEvents_PhoneStatusChangeEventHandler PhoneStatusChange
        {
            add { AddSinkHelper(helper => helper.m_PhoneStatusChangeDelegate = value); }
            remove { RemoveSinkHelper(helper => helper.m_PhoneStatusChangeDelegate, value); }
        }

        /// <summary>
        /// Calls the ordinary Finalize method of the other part; the class has no destructor, so
        /// the runtime never runs it and SuppressFinalize has nothing to stop.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
