/*
 * Tests the COM event providers that the interop attributes name for each event interface, doing
 * by reflection what the runtime does for `+=` and `-=`. Each test builds a provider over an
 * EventSource, adds and removes handlers through the event interface's accessors, fires callbacks
 * from the source, and inspects the provider's private connection point and helper list. Binding
 * holds one provider together with its source and callback interface. Recorder makes handlers that
 * log their arguments, and Fire drives the source. The tests cover one advise per add, routing of
 * callbacks, unadvise by an equal delegate, release on the last remove or on Dispose, removes that
 * change nothing, and a refused Advise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using BTSTACKSERVERLib;
using BtStackServer;
using Xunit;

namespace BTSTACKSERVERLib.Tests
{
    // Every test runs once per event interface and walks all of its events, so each provider's own
    // accessors and each sink helper's own callbacks are exercised.
    public class EventProviderTests
    {
        /// <summary>
        /// Seven event interfaces, so each theory runs seven times.
        /// </summary>
        public static TheoryData<Type> EventInterfaces => new TheoryData<Type>
        {
            typeof(_IBTHSPApiEvents_Event), typeof(_IBTHAGApiEvents_Event), typeof(_IBTSYNCApiEvents_Event),
            typeof(_IBTSYNCDataCallbackEvents_Event), typeof(_IBTOPPApiEvents_Event),
            typeof(_IBTOPPDataCallbackEvents_Event), typeof(_IBtwHeadsetIfEvents_Event),
        };

        // Does the runtime's part of `source.Event += h`: creates the provider named by
        // [ComEventInterface] over the event source and uses it through the event interface.
        private sealed class Binding
        {
            /// <summary>
            /// The source whose connection points the provider looks up, unless another container
            /// is passed to the constructor.
            /// </summary>
            public readonly EventSource Server;
            public readonly object Provider;
            /// <summary>
            /// The callback interface: its GUID names the connection point, and the sinks implement
            /// its methods.
            /// </summary>
            public readonly Type Callbacks;
            /// <summary>
            /// These are matched one to one by name with the methods of Callbacks, as the first
            /// test checks.
            /// </summary>
            public readonly EventInfo[] Events;

            public Binding(Type eventInterface, IConnectionPointContainer source = null)
            {
                // The attribute names both the provider type and the callback interface; a type
                // without it gives null here and fails on the next line.
                ComEventInterfaceAttribute attr = eventInterface.GetCustomAttribute<ComEventInterfaceAttribute>();
                Server = new EventSource();
                // The provider takes the connection point container in its constructor. When
                // another source is passed, Server is still created, but the provider never
                // reaches it.
                Provider = Activator.CreateInstance(attr.EventProvider, source ?? Server);
                Callbacks = attr.SourceInterface;
                Events = eventInterface.GetEvents();
            }

            /// <summary>
            /// Sinks currently advised on Server for the callback interface, keyed as Server keys
            /// its connections.
            /// </summary>
            public IReadOnlyDictionary<int, object> Advised => Server.Advised(Callbacks.GUID);
            public object ConnectionPoint => Field("m_ConnectionPoint");
            public ArrayList Listed => (ArrayList)Field("m_aEventSinkHelpers");
            /// <summary>
            /// Reads the provider's private fields by name. AssertReleased expects both fields to
            /// be null once the provider has let go of the connection point.
            /// </summary>
            private object Field(string name) => Provider.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Provider);

            /// <summary>
            /// Calling the accessors with DoNotWrapExceptions lets a COMException from Advise reach
            /// Assert.Throws as it is, not wrapped in a TargetInvocationException.
            /// </summary>
            public void Add(EventInfo e, Delegate h) => e.AddMethod.Invoke(Provider, BindingFlags.DoNotWrapExceptions, null, new object[] { h }, null);
            public void Remove(EventInfo e, Delegate h) => e.RemoveMethod.Invoke(Provider, BindingFlags.DoNotWrapExceptions, null, new object[] { h }, null);

            // A handler of the event's own delegate type that records the arguments of every call.
            public static Delegate Recorder(EventInfo e, List<object[]> calls)
            {
                // One parameter per parameter of the delegate's Invoke, so the compiled lambda has
                // exactly the event's handler type and the accessor takes it without conversion.
                ParameterExpression[] ps = e.EventHandlerType.GetMethod("Invoke").GetParameters()
                    .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                // Boxes every argument into one object array. For a handler (int a, string b)
                // called with (5, "x"), the list gets {5, "x"}.
                NewArrayExpression args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
                return Expression.Lambda(e.EventHandlerType, Expression.Call(Expression.Constant(calls), "Add", null, args), ps).Compile();
            }

            // The server calls the callback of the event's name on every advised sink, with distinct
            // arguments, and the arguments are returned.
            public object[] Fire(string name)
            {
                MethodInfo m = Callbacks.GetMethod(name);
                // Arguments depend on position so that swapped parameters would show: an int at
                // position 1 gets 101, a string at position 0 gets "arg0", and any other type gets
                // a fresh object.
                object[] args = m.GetParameters().Select(p => p.ParameterType == typeof(int) ? 100 + p.Position
                    : p.ParameterType == typeof(string) ? "arg" + p.Position : new object()).ToArray();
                // The source invokes the callback on each sink advised for the GUID.
                Server.Fire(Callbacks.GUID, sink => m.Invoke(sink, args));
                return args;
            }

            public void AssertReleased()
            {
                // Released means no sink is advised and both the connection point reference and
                // the helper list are null.
                Assert.Empty(Advised);
                Assert.Null(ConnectionPoint);
                Assert.Null(Listed);
            }
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void Subscribe_LooksUpTheInterfacesConnectionPointAndAdvisesOneSinkPerAdd(Type eventInterface)
        {
            Binding b = new Binding(eventInterface);
            // Each callback method has exactly one event of the same name, so no callback is left
            // without an event.
            Assert.Equal(b.Callbacks.GetMethods().Select(m => m.Name).OrderBy(n => n), b.Events.Select(e => e.Name).OrderBy(n => n));
            foreach (EventInfo e in b.Events)
            {
                Delegate h = Binding.Recorder(e, new List<object[]>());
                // Adding the same handler twice advises two separate sinks, so the count is two
                // per event.
                b.Add(e, h);
                b.Add(e, h);
            }
            Assert.Equal(2 * b.Events.Length, b.Advised.Count);
            // The listed helpers are the advised sinks, in the order of their keys.
            Assert.Equal(b.Advised.OrderBy(p => p.Key).Select(p => p.Value), b.Listed.Cast<object>());
            Assert.All(b.Advised.Values, sink => Assert.IsAssignableFrom(b.Callbacks, sink));
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void Callback_ReachesOnlyItsEventsHandlerWithArgumentsUnchanged(Type eventInterface)
        {
            Binding b = new Binding(eventInterface);
            Dictionary<string, List<object[]>> calls = b.Events.ToDictionary(e => e.Name, e => new List<object[]>());
            foreach (EventInfo e in b.Events)
            {
                // Each event gets its own recorder list, so a callback reaching the wrong handler
                // shows up in another list.
                b.Add(e, Binding.Recorder(e, calls[e.Name]));
            }
            foreach (EventInfo e in b.Events)
            {
                object[] args = b.Fire(e.Name);
                Assert.Equal(args, Assert.Single(calls[e.Name]));
                // Every other list must still be empty; clearing this one afterwards keeps that
                // check valid for the events fired later.
                Assert.All(calls.Where(c => c.Key != e.Name), c => Assert.Empty(c.Value));
                calls[e.Name].Clear();
            }
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void Unsubscribe_UnadvisesTheFirstHelperHoldingAnEqualDelegate(Type eventInterface)
        {
            Binding b = new Binding(eventInterface);
            foreach (EventInfo e in b.Events)
            {
                List<object[]> calls = new List<object[]>();
                Delegate h = Binding.Recorder(e, calls);
                b.Add(e, h);
                // The largest key right after the first add is taken as that add's key.
                int first = b.Advised.Keys.Max();
                b.Add(e, h);
                int count = b.Advised.Count;
                // A clone is equal to the handler but is not the same instance, so removal must
                // match by delegate equality. Of the two equal helpers, the first one added is the
                // one unadvised.
                b.Remove(e, (Delegate)h.Clone());
                Assert.Equal(count - 1, b.Advised.Count);
                Assert.DoesNotContain(first, b.Advised.Keys);
                b.Fire(e.Name);
                // The remaining helper still delivers, and it delivers exactly once.
                Assert.Single(calls);
            }
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void LastUnsubscribe_ReleasesTheConnectionPointAndTheNextAddLooksItUpAgain(Type eventInterface)
        {
            Binding b = new Binding(eventInterface);
            // The first event is repeated at the end, so an add after a full release must look the
            // connection point up again.
            foreach (EventInfo e in b.Events.Concat(b.Events.Take(1)))
            {
                List<object[]> calls = new List<object[]>();
                Delegate h = Binding.Recorder(e, calls);
                b.Add(e, h);
                Assert.NotNull(b.ConnectionPoint);
                b.Fire(e.Name);
                Assert.Single(calls);
                // Removing the only handler releases everything straight away, not only when the
                // provider is disposed.
                b.Remove(e, h);
                b.AssertReleased();
            }
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void Dispose_UnadvisesEveryHelperAndReleasesTheConnectionPoint(Type eventInterface)
        {
            Binding b = new Binding(eventInterface);
            List<object[]> calls = new List<object[]>();
            foreach (EventInfo e in b.Events)
            {
                b.Add(e, Binding.Recorder(e, calls));
            }
            ((IDisposable)b.Provider).Dispose();
            b.AssertReleased();
            ((IDisposable)b.Provider).Dispose();
            // The second Dispose above must not throw. Firing now finds no advised sink, so no
            // recorder is called.
            b.Fire(b.Events[0].Name);
            Assert.Empty(calls);
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void Remove_BeforeAnyAddOrOfAHandlerNeverAdded_ChangesNothing(Type eventInterface)
        {
            Binding b = new Binding(eventInterface);
            List<object[]> calls = new List<object[]>();
            foreach (EventInfo e in b.Events)
            {
                // A remove before any add must neither look up nor create anything, as
                // AssertReleased then checks.
                b.Remove(e, Binding.Recorder(e, calls));
            }
            b.AssertReleased();
            foreach (EventInfo e in b.Events)
            {
                b.Add(e, Binding.Recorder(e, calls));
            }
            Dictionary<int, object> before = b.Advised.ToDictionary(p => p.Key, p => p.Value);
            foreach (EventInfo e in b.Events)
            {
                // A new recorder closes over a different list, so it is not equal to any added
                // handler and nothing is removed.
                b.Remove(e, Binding.Recorder(e, new List<object[]>()));
            }
            Assert.Equal(before, b.Advised);
            // One helper per event is still listed.
            Assert.Equal(b.Events.Length, b.Listed.Count);
        }

        // An event source whose connection point refuses every Advise (CONNECT_E_ADVISELIMIT).
        private sealed class RefusingSource : IConnectionPointContainer, IConnectionPoint
        {
            /// <summary>
            /// Every lookup returns this object, so the provider's Advise always lands on the
            /// throwing method below.
            /// </summary>
            public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) => ppCP = this;
            public void Advise(object pUnkSink, out int pdwCookie) => throw new COMException("Advise refused", unchecked((int)0x80040201));
            public void Unadvise(int dwCookie) => throw new NotImplementedException();
            public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) => throw new NotImplementedException();
            public void GetConnectionInterface(out Guid pIID) => throw new NotImplementedException();
            public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => throw new NotImplementedException();
            public void EnumConnections(out IEnumConnections ppEnum) => throw new NotImplementedException();
        }

        [Theory, MemberData(nameof(EventInterfaces))]
        public void FailingAdvise_LeavesNothingListed(Type eventInterface)
        {
            // The provider is built over the refusing source instead of Server.
            Binding b = new Binding(eventInterface, new RefusingSource());
            foreach (EventInfo e in b.Events)
            {
                Assert.Throws<COMException>(() => b.Add(e, Binding.Recorder(e, new List<object[]>())));
                // The helper list exists but stays empty: a helper whose Advise failed is not
                // kept.
                Assert.Empty(b.Listed);
            }
        }
    }
}
