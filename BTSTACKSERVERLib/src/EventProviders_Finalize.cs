/*
 * The other part of every event provider: the Finalize that its Dispose calls. Under the provider
 * lock it unadvises every helper still listed, releases the connection point and nulls both fields,
 * so a later add starts again through Init. C# allows no call to a destructor, so this is an
 * ordinary method of that name (warning CS0465); the runtime never calls it on its own, only
 * Dispose does.
 */
using System.Runtime.InteropServices;

namespace BTSTACKSERVERLib
{
    internal sealed partial class _IBTHSPApiEvents_EventProvider
    {
        public void Finalize()
        {
            // The same lock as the add and remove paths, so no subscription change runs part-way
            // through this loop.
            lock (this)
            {
                // Null before the first add, after the last remove and after an earlier Finalize,
                // so a second Dispose does nothing.
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                // Init sets the list together with the connection point, so it is not null once
                // the check above passes.
                foreach (_IBTHSPApiEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    // Each cookie is the one Advise returned for that helper. If an Unadvise
                    // throws, the loop stops and both fields keep their values.
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                // ReleaseComObject throws ArgumentException for an object that is not a COM
                // wrapper, so it is called only after this check.
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                // Helpers are not taken out one by one; dropping the list discards them all, and
                // Init makes a new one.
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IBTHAGApiEvents_EventProvider
    {
        /// <summary>
        /// Same steps as the headset-profile provider above, for the audio-gateway helpers.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IBTHAGApiEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IBTSYNCDataCallbackEvents_EventProvider
    {
        /// <summary>
        /// Same steps, for helpers of the push-service data callback.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IBTSYNCDataCallbackEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IBTOPPDataCallbackEvents_EventProvider
    {
        /// <summary>
        /// Same steps, for helpers of the push-service data callback events.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IBTOPPDataCallbackEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IBTSYNCApiEvents_EventProvider
    {
        /// <summary>
        /// Same steps, for the synchronisation helpers.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IBTSYNCApiEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IBTOPPApiEvents_EventProvider
    {
        /// <summary>
        /// Same steps, for the push-service helpers.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IBTOPPApiEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }

    internal sealed partial class _IBtwHeadsetIfEvents_EventProvider
    {
        /// <summary>
        /// Same steps, for the headset-interface helpers.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if (m_ConnectionPoint == null)
                {
                    return;
                }
                foreach (_IBtwHeadsetIfEvents_SinkHelper helper in m_aEventSinkHelpers)
                {
                    m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                }
                if (Marshal.IsComObject(m_ConnectionPoint))
                {
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}
