/*
 * Stands in for the Bluetooth stack server's COM event source, which is not on this machine: an
 * IConnectionPointContainer with one connection point per IID asked for. Each connection point
 * records the sinks advised on it by cookie, unadvises them, and lets the caller fire a callback on
 * every advised sink, as the server does when an event happens. Only what the event providers call
 * is implemented, plus firing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace BtStackServer
{
    public sealed class EventSource : IConnectionPointContainer
    {
        // COM's CONNECT_E_NOCONNECTION.
        internal const int NoConnection = unchecked((int)0x80040200);

        private readonly Dictionary<Guid, ConnectionPoint> m_points = new Dictionary<Guid, ConnectionPoint>();

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            lock (m_points)
            {
                if (!m_points.TryGetValue(riid, out ConnectionPoint point))
                {
                    point = new ConnectionPoint();
                    m_points.Add(riid, point);
                }
                ppCP = point;
            }
        }

        /// <summary>
        /// The sinks now advised for the outgoing interface iid, by cookie.
        /// </summary>
        public IReadOnlyDictionary<int, object> Advised(Guid iid)
        {
            lock (m_points)
            {
                return m_points.TryGetValue(iid, out ConnectionPoint point) ? point.Snapshot() : new Dictionary<int, object>();
            }
        }

        /// <summary>
        /// Calls callback once for each sink advised for iid, in cookie order.
        /// </summary>
        public void Fire(Guid iid, Action<object> callback)
        {
            foreach (object sink in Advised(iid).OrderBy(pair => pair.Key).Select(pair => pair.Value))
            {
                callback(sink);
            }
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        private sealed class ConnectionPoint : IConnectionPoint
        {
            private readonly Dictionary<int, object> m_sinks = new Dictionary<int, object>();
            private int m_lastCookie;

            public Dictionary<int, object> Snapshot()
            {
                lock (m_sinks)
                {
                    return new Dictionary<int, object>(m_sinks);
                }
            }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                lock (m_sinks)
                {
                    pdwCookie = ++m_lastCookie;
                    m_sinks.Add(pdwCookie, pUnkSink);
                }
            }

            public void Unadvise(int dwCookie)
            {
                lock (m_sinks)
                {
                    if (!m_sinks.Remove(dwCookie))
                    {
                        throw new COMException("No connection for this cookie", NoConnection);
                    }
                }
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                throw new NotImplementedException();
            }

            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
            {
                throw new NotImplementedException();
            }

            public void EnumConnections(out IEnumConnections ppEnum)
            {
                throw new NotImplementedException();
            }
        }
    }
}
