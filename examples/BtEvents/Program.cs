// Does the part of the runtime's COM event binding that is not on this machine: finds the event
// provider named by [ComEventInterface], creates it over the stand-in event source, and then uses
// the provider through its event interface as a caller of `source.Event += handler` would.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using BTSTACKSERVERLib;
using BtStackServer;

var server = new EventSource();
var binding = typeof(_IBTHSPApiEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>();
var events = (_IBTHSPApiEvents_Event)Activator.CreateInstance(binding.EventProvider, server);
Console.WriteLine($"{binding.EventProvider.Name} over {binding.SourceInterface.Name} {binding.SourceInterface.GUID}");

_IBTHSPApiEvents_StateChangeEventHandler onState = (newState, localAddr, remoteAddr, auth, nap) =>
    Console.WriteLine($"  StateChange: {newState} {localAddr} -> {remoteAddr}, auth {auth}, nap {nap}");
_IBTHSPApiEvents_CallStatusChangeEventHandler onCall = (id, callId, status1, status2) =>
    Console.WriteLine($"  CallStatusChange: notification {id}, call {callId}, status {status1}/{status2}");
events.StateChange += onState;
events.CallStatusChange += onCall;
Guid iid = binding.SourceInterface.GUID;
Console.WriteLine($"advised sinks: {server.Advised(iid).Count}");

Console.WriteLine("server fires StateChange and CallStatusChange on every sink:");
server.Fire(iid, sink => ((_IBTHSPApiEvents)sink).StateChange("Connected", "00:11:22:33:44:55", "66:77:88:99:AA:BB", 1, 0));
server.Fire(iid, sink => ((_IBTHSPApiEvents)sink).CallStatusChange(3, 1, 2, 0));

events.StateChange -= onState;
events.CallStatusChange -= onCall;
object connectionPoint = binding.EventProvider.GetField("m_ConnectionPoint", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(events);
Console.WriteLine($"after unsubscribing: advised sinks {server.Advised(iid).Count}, connection point {(connectionPoint == null ? "released" : "still held")}");
