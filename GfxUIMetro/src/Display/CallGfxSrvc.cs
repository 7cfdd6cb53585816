/*
 * Thin pass-through to one CDisplayConfig created per instance. Each method forwards its argument
 * unchanged and returns the service's result, and the ref methods fill the caller's object in
 * place.
 */
using System.IO.Pipes;
using System.Security.Principal;
using System;
using ServiceLibrary;
using ServiceLibrary.HelperClasses;

namespace GfxUIMetro.Display
{
    public class CallGfxSrvc
    {
        CDisplayConfig dispConfig = new CDisplayConfig();

        public Boolean GetCurrentConfigFromSrvc(ref CTopology currentConfig)
        {
            return dispConfig.GetConfiguration(ref currentConfig);
        }

        public uint GetTotalConfigFromSrvc(ref CAvailableConfigs availableConfigs)
        {
            return dispConfig.GetTotalConfig(ref availableConfigs);
        }

        public Boolean GetAvailableDevicesFromSrvc(ref CDevice detectedDevices)
        {
            return dispConfig.GetAvailableDevices(ref detectedDevices);
        }

        public Boolean GetDisplayDeviceInfoFromSrvc(ref CDeviceInfo devInfo)
        {
            return dispConfig.GetDisplayDeviceInfo(ref devInfo);
        }


        /// <summary>
        /// Unlike the getters, it takes a CSystemConfig by value and returns the service's Boolean
        /// status as it stands.
        /// </summary>
        public Boolean SetConfiguration(CSystemConfig sysConfig)
        {
            return dispConfig.SetConfiguration(sysConfig);
        }
    }
}
