/*
 * Lets .NET code subscribe with ordinary C# events to events raised by a COM object through its
 * connection point. The constructor keeps only a weak reference to the object's connection-point
 * container. The first add asks that container for one connection point. Every add then advises a
 * new sink helper and records it, with its cookie, in a list shared by all fifteen events. Each
 * remove finds the first helper holding an equal delegate, unadvises its cookie and drops it from
 * the list. When the last helper of any kind goes, the connection point is released and both
 * shared fields are nulled, so a later add starts over; every add and remove locks on the provider
 * itself.
 */
using System;
using System.Runtime.InteropServices;
namespace BTSTACKSERVERLib
{
    internal sealed partial class _IBtwHeadsetIfEvents_EventProvider : BTSTACKSERVERLib._IBtwHeadsetIfEvents_Event, IDisposable
    {
        #region "EventSource Helpers"
        /// <summary>
        /// Weak, so this provider does not keep the COM container alive; it is read only in Init,
        /// when a connection point is first needed.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        /// <summary>
        /// Gets one entry per add, for every event kind alike, so its Count is the total number of
        /// live subscriptions; it is null before the first add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Shared by all fifteen events; null means no connection is open, which tells an add
        /// accessor to call Init first.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Called only under the provider lock, from an add accessor that found no connection
        /// point; it opens one and starts an empty helper list, replacing any earlier list.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;

            // These sixteen bytes form the interface identifier that FindConnectionPoint is given
            // by ref; the Guid byte-array constructor accepts exactly sixteen bytes. The weak
            // reference's Target is null once the container has been collected, so the container
            // must still be alive whenever Init runs.
            System.Guid eventsGuid = new System.Guid(new byte[] { 72,
                  179,
                  89,
                  184,
                  9,
                  93,
                  56,
                  65,
                  158,
                  15,
                  234,
                  161,
                  78,
                  169,
                  170,
                  63 });
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref eventsGuid, out connectionPoint);
            // Assigned only after the lookup returns, so if anything above throws,
            // m_ConnectionPoint stays null and the next add tries Init again.
            this.m_ConnectionPoint = connectionPoint;
            // Starting a new list here means that after the last remove nulls both fields, the
            // next add begins again from zero helpers.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        /// Every event below follows this same add and remove pattern; they differ only in which
        /// delegate field of the sink helper they set and compare.
        /// </summary>
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_AcceptPhoneEventHandler AcceptPhone
        {
            add
            {
                // Locking on the provider serializes this accessor with every other add and
                // remove, since all of them read and write the same connection point and list.
                lock (this)
                {
                    // True before the first add and after the last remove; in both cases Init
                    // opens a connection point and a new list.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    // A separate sink per handler, so adding the same delegate twice gives two
                    // helpers, two cookies and two advisory connections.
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    // If Advise throws, the exception leaves the += before the helper is listed,
                    // so the list is unchanged; only a connection point that Init may just have
                    // opened stays open.
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    // The cookie is kept on the helper because remove must pass exactly this value
                    // to Unadvise.
                    helper.m_dwCookie = cookie;
                    helper.m_AcceptPhoneDelegate = value;
                    // A helper is listed only after a successful Advise, so every listed helper
                    // carries a cookie from that connection point.
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            // Removes at most one subscription: the first listed helper whose AcceptPhone delegate
            // equals value.
            remove
            {
                lock (this)
                {
                    // Null before any add and after the last remove, so a remove at those times
                    // does nothing.
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        // count is read once before the loop; the stale value never indexes past
                        // the end, because the loop exits right after its only RemoveAt.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // A null field fails the first test, so Equals is never called on
                                // a null field. Delegate Equals compares target and method, so a
                                // new delegate built from the same method and target also matches.
                                if (((
                                            (helper.m_AcceptPhoneDelegate != null)
                                            && helper.m_AcceptPhoneDelegate.Equals(value))
                                            == true))
                                {
                                    // The helper leaves the list before Unadvise, so if Unadvise
                                    // throws, the helper is already gone and its cookie is not
                                    // tried again.
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    // count is the list size before this removal and covers all
                                    // event kinds; above one, other subscriptions remain and the
                                    // connection stays open.
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    // Example: with one AcceptPhone helper listed, count is 1, so
                                    // the wrapper is released here and both fields are nulled; the
                                    // next add of any event runs Init again.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                // No match at this index, so the loop steps on; if nothing
                                // matches, it ends with the list unchanged.
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_SetAudioRoutingEventHandler SetAudioRouting
        {
            add
            {
                lock (this)
                {
                    // A handler here may be the one that opens the connection, even if AcceptPhone
                    // handlers came and went before it, because the connection point is shared
                    // rather than per event.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // Only this field is assigned on the new helper here, and the matching remove
                    // compares this field alone.
                    helper.m_SetAudioRoutingDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Example: list [AcceptPhone h1, SetAudioRouting h2,
                                // SetAudioRouting h3] with value equal to h3's delegate. Index 0
                                // fails, index 1 fails, index 2 matches, so RemoveAt(2) runs and
                                // h3's cookie is unadvised. count 3 > 1, so the loop breaks with
                                // two helpers left and the connection open.
                                if (((
                                            (helper.m_SetAudioRoutingDelegate != null)
                                            && helper.m_SetAudioRoutingDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    // Reached only when count was 1, meaning the helper just
                                    // removed was the last subscription of any kind.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_CallEventHandler Call
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    // Adding the same Call delegate twice creates two helpers; each remove takes
                    // out only the first equal one, so two removes are needed to detach both.
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_CallDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        // Guards the do-while, which would otherwise read index 0 of an empty
                        // list; a listed-but-empty state arises when Init succeeded but Advise
                        // then threw.
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Only the Call field is compared, so the same delegate instance
                                // added under a different event is not matched by this remove.
                                if (((
                                            (helper.m_CallDelegate != null)
                                            && helper.m_CallDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    // Unadvise gets the cookie stored at add time and ends that
                                    // helper's advisory connection alone.
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    // Nulling the field after the release stops later accessors
                                    // from using the released wrapper; the next add sees null and
                                    // reopens the connection through Init.
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_DisconnectAllCallsEventHandler DisconnectAllCalls
        {
            add
            {
                lock (this)
                {
                    // Init discards the current list, which loses nothing here: the list is null
                    // whenever the connection point is null, both before the first add and after
                    // the last remove.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    // Advise assigns the cookie; its value means something only to this connection
                    // point and is used solely for the matching Unadvise.
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_DisconnectAllCallsDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Example: the same handler added twice gives matching helpers at
                                // 0 and 1. The first remove matches index 0, sees count 2 > 1 and
                                // breaks, keeping the connection. The second remove sees count 1,
                                // matches index 0 and releases the connection.
                                if (((
                                            (helper.m_DisconnectAllCallsDelegate != null)
                                            && helper.m_DisconnectAllCallsDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    // Setting the list to null, not clearing it, makes later
                                    // removes exit at once and sends the next add through Init.
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_SendDTMFEventHandler SendDTMF
        {
            add
            {
                // The lock also covers the Advise call, so every other add and remove on this
                // provider waits while the COM source handles it.
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_SendDTMFDelegate = value;
                    // Keeping the helper in the list lets remove find its cookie and delegate
                    // again and keeps the helper reachable from managed code.
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        // count mixes all event kinds, so a SendDTMF remove releases the
                        // connection only if no helper of any kind is left.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // A null value turns the second test into Equals(null), which is
                                // false, so removing null changes nothing.
                                if (((
                                            (helper.m_SendDTMFDelegate != null)
                                            && helper.m_SendDTMFDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    // Unadvise also runs under the lock, so a remove and an add
                                    // for different events cannot interleave their list and
                                    // connection updates.
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                // index grows only when nothing was removed at the current
                                // position.
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_SetCallHoldEventHandler SetCallHold
        {
            add
            {
                lock (this)
                {
                    // Example: the first SetCallHold add on a fresh provider finds
                    // m_ConnectionPoint null, runs Init, then advises; a second add skips Init and
                    // advises on the same point.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // A null value is stored as it is; such a helper holds a cookie but no remove
                    // can match it, since a null field fails the first test.
                    helper.m_SetCallHoldDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Matching is by delegate equality, not by reference, so a remove
                                // can pass a different delegate instance with the same target and
                                // method.
                                if (((
                                            (helper.m_SetCallHoldDelegate != null)
                                            && helper.m_SetCallHoldDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    // Example: with one AcceptPhone and one SetCallHold helper
                                    // listed, removing the SetCallHold one sees count 2, so it
                                    // breaks and the AcceptPhone helper stays advised.
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetSubscriberNumberEventHandler GetSubscriberNumber
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    // If the source refuses the sink, the exception propagates out of the += and
                    // the handler is not registered.
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_GetSubscriberNumberDelegate = value;
                    // Helpers are appended, so remove finds older registrations of an equal
                    // delegate before newer ones.
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        // An unknown delegate does not make this accessor throw; a value that
                        // matches nothing leaves the list and connection as they were.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((
                                            (helper.m_GetSubscriberNumberDelegate != null)
                                            && helper.m_GetSubscriberNumberDelegate.Equals(value))
                                            == true))
                                {
                                    // RemoveAt shifts later helpers down one place, which is why
                                    // the loop stops here instead of going on with the old count.
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    // Reached only when this was the sole listed helper, so no
                                    // subscription of any other event still uses the connection
                                    // point.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetNetStatusEventHandler GetNetStatus
        {
            add
            {
                lock (this)
                {
                    // The connection point, not the list, decides whether Init runs; remove nulls
                    // both together, so after a remove either would give the same answer.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // The handler stays bound to this helper for the helper's whole life; remove
                    // never reassigns the field, it only drops the helper.
                    helper.m_GetNetStatusDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        // Example: with four listed helpers and no matching GetNetStatus delegate
                        // among them, the loop reads indexes 0 to 3 and exits with all four still
                        // listed.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((
                                            (helper.m_GetNetStatusDelegate != null)
                                            && helper.m_GetNetStatusDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    // Passing this helper's own cookie ends only its connection;
                                    // the other listed sinks stay advised.
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_HeadsetConnectionStateChangedEventHandler HeadsetConnectionStateChanged
        {
            add
            {
                lock (this)
                {
                    // Each add checks the connection again inside the lock, so two threads adding
                    // at once cannot both run Init.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_HeadsetConnectionStateChangedDelegate = value;
                    // After this line the helper count has risen by one, whether or not an equal
                    // delegate was already listed.
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Example: value equals the delegate of the helper at index 1 of
                                // three. Index 0 fails and index 1 matches, so only that helper is
                                // unadvised and removed, and the other two stay.
                                if (((
                                            (helper.m_HeadsetConnectionStateChangedDelegate != null)
                                            && helper.m_HeadsetConnectionStateChangedDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    // Reached with count 1: the list held only this helper, so it
                                    // is now empty and is dropped together with the connection
                                    // point.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each GetCurrentCalls handler has its own helper and cookie, so it can be removed without
        /// disturbing handlers of any other event.
        /// </summary>
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetCurrentCallsEventHandler GetCurrentCalls
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    // Example: three adds of different GetCurrentCalls handlers leave three
                    // helpers with three distinct cookies, one advisory connection each.
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_GetCurrentCallsDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Only the first equal helper in list order is taken, so if the
                                // same handler was added twice, the earlier registration goes
                                // first.
                                if (((
                                            (helper.m_GetCurrentCallsDelegate != null)
                                            && helper.m_GetCurrentCallsDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    // count still includes the helper just removed, so count 2
                                    // means one helper remains and the connection is kept.
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetNetworkOperatorEventHandler GetNetworkOperator
        {
            add
            {
                lock (this)
                {
                    // An add after the connection was released reopens it through the weak
                    // reference, so the container must still exist at that later time too.
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_GetNetworkOperatorDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        // Example: list [GetNetworkOperator a, GetNetStatus b] with value a. Index
                        // 0 matches, RemoveAt(0) runs and a's cookie is unadvised. count 2 > 1, so
                        // the loop breaks with b alone in the list.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((
                                            (helper.m_GetNetworkOperatorDelegate != null)
                                            && helper.m_GetNetworkOperatorDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    // Example continued: removing b later sees count 1, so it
                                    // unadvises b, releases the connection point and nulls both
                                    // fields.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetPhoneBookCountEventHandler GetPhoneBookCount
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        // The first add of any event on a fresh provider does the work of opening
                        // the connection, whichever event it is.
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // Stored after Advise, like the cookie, so a failed Advise leaves no partly
                    // filled helper in the list.
                    helper.m_GetPhoneBookCountDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Helpers registered for other events are passed over here unless
                                // their GetPhoneBookCount field happens to hold an equal delegate.
                                if (((
                                            (helper.m_GetPhoneBookCountDelegate != null)
                                            && helper.m_GetPhoneBookCountDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    // Both fields are nulled while the lock is still held, so no
                                    // other accessor sees a released connection point alongside a
                                    // live list.
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetPhoneBookContactsEventHandler GetPhoneBookContacts
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    // If the same GetPhoneBookContacts handler is also added under another event,
                    // each registration gets its own helper and is removed separately.
                    helper.m_GetPhoneBookContactsDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        // Example: with count 0 after an add whose Advise failed, the loop body is
                        // skipped and the empty list and the open connection are both kept.
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((
                                            (helper.m_GetPhoneBookContactsDelegate != null)
                                            && helper.m_GetPhoneBookContactsDelegate.Equals(value))
                                            == true))
                                {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    // Failure of Unadvise propagates out of the -= after the
                                    // helper has left the list; the connection point stays open in
                                    // that case.
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetPhoneBookSpeedDialsEventHandler GetPhoneBookSpeedDials
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        // Only the event being added when the connection point is null pays the
                        // cost of Init; all later adds reuse the point until the last remove.
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_GetPhoneBookSpeedDialsDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((
                                            (helper.m_GetPhoneBookSpeedDialsDelegate != null)
                                            && helper.m_GetPhoneBookSpeedDialsDelegate.Equals(value))
                                            == true))
                                {
                                    // Example: two GetPhoneBookSpeedDials helpers and value equal
                                    // to the second. Index 0 fails, index 1 matches and is
                                    // removed, and count 2 keeps the connection open.
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                // Leaves index one past the last checked helper, so the loop
                                // condition ends the scan at count.
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        public event BTSTACKSERVERLib._IBtwHeadsetIfEvents_GetPhoneBookLogsEventHandler GetPhoneBookLogs
        {
            add
            {
                lock (this)
                {
                    if ((this.m_ConnectionPoint == null))
                    {
                        // An add after the last remove gets a new list from Init, so helpers from
                        // earlier sessions never reappear.
                        Init();
                    }
                    _IBtwHeadsetIfEvents_SinkHelper helper = new _IBtwHeadsetIfEvents_SinkHelper();
                    int cookie;
                    this.m_ConnectionPoint.Advise(helper, out cookie);
                    helper.m_dwCookie = cookie;
                    helper.m_GetPhoneBookLogsDelegate = value;
                    this.m_aEventSinkHelpers.Add(helper);
                }
            }
            remove
            {
                lock (this)
                {
                    if ((this.m_aEventSinkHelpers != null))
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((index < count))
                        {
                            do
                            {
                                BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper helper = ((BTSTACKSERVERLib._IBtwHeadsetIfEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((
                                            (helper.m_GetPhoneBookLogsDelegate != null)
                                            && helper.m_GetPhoneBookLogsDelegate.Equals(value))
                                            == true))
                                {
                                    // A matching GetPhoneBookLogs helper is removed no matter
                                    // which other event kinds are still listed; only the release
                                    // below depends on them.
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                    if ((count > 1))
                                    {
                                        break;
                                    }
                                    // With a single listed GetPhoneBookLogs helper, removing it
                                    // leaves nothing advised, so the connection point is released
                                    // and the next add of any event starts again through Init.
                                    if (System.Runtime.InteropServices.Marshal.IsComObject(this.m_ConnectionPoint))
                                    {
                                        System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    }
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The cast asks the object for IConnectionPointContainer and throws InvalidCastException
        /// if it does not provide one; no connection point is opened and nothing is advised until
        /// the first add. Passing false makes this a short weak reference, whose Target becomes
        /// null once the container is collected.
        /// </summary>
        public _IBtwHeadsetIfEvents_EventProvider(object connectionPointContainer)
        {
            this.m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionPointContainer)), false);
        }
        public void Dispose()
        {
            this.Finalize();
            // The cleanup above is the ordinary Finalize method in EventProviders_Finalize.cs; the
            // class has no destructor, so the runtime never runs it and there is nothing to suppress.
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
