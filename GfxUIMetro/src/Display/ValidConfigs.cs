/*
 * Asks the graphics service for every available configuration and reports the largest number of
 * simultaneously active devices that any view offers.
 */
using System.Windows.Controls;
using ServiceLibrary;

namespace GfxUIMetro.Display
{
    class ValidConfigs
    {
        CAvailableConfigs availableConfigs;
        /// <summary>
        /// Each call fetches fresh configurations; the result is 0 when the lists are empty.
        /// </summary>
        public int MaxActiveDevices()
        {
            int maxActiveDevices = 0;
            availableConfigs = AvailableConfigs();
            
            foreach (var availableviewtypes in availableConfigs.AvailableViewTypesList)
            {
                foreach (var availableview in availableviewtypes.AvailableViewsList)
                {
                    if (availableview.u16NActiveDevices > maxActiveDevices)
                        maxActiveDevices = availableview.u16NActiveDevices;
                }
            }
            return maxActiveDevices;
        }
        /// <summary>
        /// The new object is passed by ref, so the service may fill or replace it; the field keeps
        /// the result.
        /// </summary>
        CAvailableConfigs AvailableConfigs()
        {
            availableConfigs = new CAvailableConfigs();
            new CallGfxSrvc().GetTotalConfigFromSrvc(ref availableConfigs);
            return availableConfigs;
        }
    }
}
