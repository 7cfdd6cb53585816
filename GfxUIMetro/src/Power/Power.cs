/*
 * Holds power plan state and tells subscribers when it changes. CPower inherits a service request
 * word from FuncBaseClass, whose setter stores any value and logs a message when bit value 2 is
 * present. Setting PowerInstance stores the object and then raises StateChanged with it, so
 * handlers attached through StatesChanged hear every assignment. Clone copies the PowerInfo
 * through its own Clone, copies the mobile flag, and gives the copy the current handler list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using ServiceLibrary;
using GfxUIMetro.Display;

namespace GfxUIMetro.Power
{
    public class FuncBaseClass {
        uint _isServiceReq;
        public uint IsServiceReq {
            set {
                _isServiceReq = value;
                // Only bit value 2 is tested, so for example 3 or 6 log the message while 1 or 4
                // do not; the value is stored either way.
                if ((_isServiceReq & 2u) != 0)
                    // service request for write active mode ...
                    Console.WriteLine("Data is being written");
            }
            get {
                return _isServiceReq;
            }
        }

    }
    public class CPower : FuncBaseClass, ICloneable
    {
        
        public enum PowerPolicies
        {
            /* Battery Optimized- Optimized for maximum battery life */
            MaxBatteryLife = 1,
            /* Balanced- Optimized for a balance between battery life and performance */
            Balanced,
            /* Best Performance- Optimized for best performance or while plugged-in mode of operation */
            MaxPerformance
        }

        public enum Service
        {
            PowerPlan = 0,
            PowerFeature,
            ChipsetInfo
        }

        /* Request codes for IsServiceReq */
        public enum ServiceGetSet
        {
            CPOWERSERV_DEFAULT = 0,
            CPOWERSERV_GET,
            CPOWERSERV_SET
        }

        public delegate void StateChangedDelegate( object aService );
        event StateChangedDelegate StateChanged;
        public event StateChangedDelegate StatesChanged
        {
            add
            {
                // Lock-free subscribe: read the current list, build the combined one and publish
                // it only if no other thread replaced the field meanwhile; otherwise retry with
                // the list CompareExchange returned.
                StateChangedDelegate expected;
                StateChangedDelegate current = StateChanged;
                do
                {
                    expected = current;
                    StateChangedDelegate updated = (StateChangedDelegate)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<StateChangedDelegate>(ref StateChanged, updated, expected);
                }
                while ((object)current != (object)expected);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the list unchanged.
                StateChangedDelegate expected;
                StateChangedDelegate current = StateChanged;
                do
                {
                    expected = current;
                    StateChangedDelegate updated = (StateChangedDelegate)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<StateChangedDelegate>(ref StateChanged, updated, expected);
                }
                while ((object)current != (object)expected);
            }
        }

        public object Clone()
        {
            // Delegates are immutable, so the copy starts with the same handlers, but later
            // subscriptions on one object do not reach the other.
            return new CPower() { powerInfo = (PowerInfo)this.powerInfo.Clone(), bIsChipsetMobile=this.bIsChipsetMobile, StateChanged=this.StateChanged };
        }

        public Service curService;
        object _powerInstance;
        public object PowerInstance
        {
            set
            {
                _powerInstance = value;
                StateChanged?.Invoke(_powerInstance);
            }
        }
        public bool bIsChipsetMobile;
        public PowerInfo powerInfo = new PowerInfo();
    }
}
