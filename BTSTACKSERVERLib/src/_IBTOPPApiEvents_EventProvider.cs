/*
 * Bridges .NET event subscriptions to a COM connection point for the push service's event
 * interface. Each add accessor creates a new sink helper, advises it on the connection point to
 * get a cookie, stores the handler in that helper's field for the one event, and appends the
 * helper to a shared list. Each remove accessor finds the first helper holding an equal delegate
 * for its event and unadvises it by cookie. When that helper was the last one, the connection
 * point is released, so the next add looks it up again. Every accessor locks the same object
 * because they all share the list and the connection point.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BTSTACKSERVERLib
{
    internal sealed partial class _IBTOPPApiEvents_EventProvider : _IBTOPPApiEvents_Event, IDisposable
    {
        /// <summary>
        /// Held weakly with resurrection tracking off, so this provider does not keep the event
        /// source alive; Init reads Target each time it runs, and Target is null once the source
        /// has been collected.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// One sink helper per subscription, in subscription order; null before the first add and
        /// again after the last remove, which is what the remove accessors test to return early.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not yet looked up or already released; AdviseSink uses that to decide whether
        /// to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// The cast makes construction throw InvalidCastException when the object does not
        /// implement IConnectionPointContainer; no COM call is made until the first handler is
        /// added.
        /// </summary>
        public _IBTOPPApiEvents_EventProvider(object connectionPointContainer)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)connectionPointContainer, false);
        }

        /// <summary>
        /// Looks up the connection point for the event interface and starts an empty helper list;
        /// it is called lazily from AdviseSink, so it runs again after a full unsubscribe has reset
        /// both fields.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid eventsGuid = new Guid("4E0DA662-800B-11D4-9A09-0001024873AA");
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // The list is recreated here, so it exists exactly while a connection point is held.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Creates and connects a separate helper for each subscription rather than sharing one,
        /// since the source calls every advised sink. Returns the helper with its cookie set but no
        /// delegate; the caller assigns the delegate and adds the helper to the list.
        /// </summary>
        private _IBTOPPApiEvents_SinkHelper AdviseSink()
        {
            if (m_ConnectionPoint == null)
            {
                Init();
            }
            _IBTOPPApiEvents_SinkHelper helper = new _IBTOPPApiEvents_SinkHelper();
            int cookie = 0;
            m_ConnectionPoint.Advise(helper, out cookie);
            // The cookie is the only handle Unadvise accepts, so it is kept on the helper for the
            // matching remove.
            helper.m_dwCookie = cookie;
            return helper;
        }

        /// <summary>
        /// count is the list size before the removal, not after. With two helpers, removing one
        /// passes count 2, leaves the other connected and returns early; removing the remaining one
        /// passes count 1, so the connection point is released and both fields are reset to null.
        /// </summary>
        private void UnadviseSink(int index, _IBTOPPApiEvents_SinkHelper helper, int count)
        {
            // The caller breaks out of its loop right after this call, so RemoveAt shifting later
            // entries down does not make it skip a helper it still needs to test.
            m_aEventSinkHelpers.RemoveAt(index);
            m_ConnectionPoint.Unadvise(helper.m_dwCookie);
            if (count > 1)
            {
                return;
            }
            // ReleaseComObject drops the runtime wrapper's reference to the connection point;
            // setting the field to null afterwards is what makes the next AdviseSink call Init
            // again.
            if (Marshal.IsComObject(m_ConnectionPoint))
            {
                Marshal.ReleaseComObject(m_ConnectionPoint);
            }
            m_ConnectionPoint = null;
            m_aEventSinkHelpers = null;
        }

        /// <summary>
        /// The add and remove accessors follow the same pattern for every event below; only the
        /// helper field differs. Adding the same handler twice advises two helpers, and each remove
        /// detaches only the first match, so it takes two removes to stop delivery.
        /// </summary>
        public event _IBTOPPApiEvents_OnPullEventHandler OnPull
        {
            add
            {
                // lock(this) serializes all add and remove accessors of this provider, since they
                // all change the same list and connection point.
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnPullDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    // Null means nothing is subscribed (never added, or everything removed), so
                    // removing does nothing; a handler that no helper holds is also ignored
                    // without error.
                    if (m_aEventSinkHelpers == null)
                    {
                        return;
                    }
                    int count = m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate Equals compares target and method, so a newly created delegate
                        // for the same method on the same object matches; helpers made for other
                        // events have this field null and are skipped.
                        if (helper.m_OnPullDelegate != null && helper.m_OnPullDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnPushEventHandler OnPush
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnPushDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnPushDelegate != null && helper.m_OnPushDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnExchangeEventHandler OnExchange
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnExchangeDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnExchangeDelegate != null && helper.m_OnExchangeDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnProgressEventHandler OnProgress
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnProgressDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnProgressDelegate != null && helper.m_OnProgressDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnAbortEventHandler OnAbort
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnAbortDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnAbortDelegate != null && helper.m_OnAbortDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnOpenEventHandler OnOpen
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnOpenDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnOpenDelegate != null && helper.m_OnOpenDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnCloseEventHandler OnClose
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnCloseDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnCloseDelegate != null && helper.m_OnCloseDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        public event _IBTOPPApiEvents_OnPushExEventHandler OnPushEx
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnPushExDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnPushExDelegate != null && helper.m_OnPushExDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each helper has its own cookie, so unadvising the one found here leaves every other
        /// subscription, for this or any other event, connected.
        /// </summary>
        public event _IBTOPPApiEvents_OnSlideShowModeChangedEventHandler OnSlideShowModeChanged
        {
            add
            {
                lock (this)
                {
                    _IBTOPPApiEvents_SinkHelper helper = AdviseSink();
                    helper.m_OnSlideShowModeChangedDelegate = value;
                    m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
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
                        _IBTOPPApiEvents_SinkHelper helper = (_IBTOPPApiEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (helper.m_OnSlideShowModeChangedDelegate != null && helper.m_OnSlideShowModeChangedDelegate.Equals(value))
                        {
                            UnadviseSink(i, helper, count);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finalize is the ordinary cleanup method of the other part; the class has no destructor,
        /// so the collector never runs one and GC.SuppressFinalize has nothing to take off.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
