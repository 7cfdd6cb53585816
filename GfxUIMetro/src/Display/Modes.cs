/*
 * Builds the display-mode lists a settings view shows for one device: PopulateModeList asks
 * CDisplayConfig for the modes of a copied topology and keeps the sorted result, then returns one
 * resolution string per sorted mode. The position of a string in that list is the index the later
 * calls take. PopulateRefreshRateList lists the refresh rates of that resolution, and the scaling
 * and rotation getters read one resolution and refresh-rate pair. These members and the
 * optimal-mode texts all read the stored mode list, so PopulateModeList or the ModeList setter
 * must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using ServiceLibrary;

namespace GfxUIMetro.Display
{
    public class Modes
    {
        /// <summary>
        /// Read by every member below and replaced on each PopulateModeList call, so indexes taken
        /// from an earlier list no longer match.
        /// </summary>
        private CDisplayConfig.CThreePipe_CSortedModeList modeList;
        internal Utils Utils = new Utils();

        internal CDisplayConfig.CThreePipe_CSortedModeList ModeList
        {
            set { modeList = value; }
        }
        CThreePipe_COptimalMode OptimalMode
        {
            get { return modeList.optimalMode; }
        }
        internal List<CDisplayConfig.CThreePipe_CSortedMode> SortedModeList
        {
            get { return modeList.SortedModeList; }
        }

        internal ObservableCollection<string> PopulateModeList(UInt32 deviceID, CTopology selectedTopology)
        {
            modeList = new CDisplayConfig.CThreePipe_CSortedModeList();
            //Copies the selected topology to a new Toopology for Orientation and resolutuion settings
            CTopology tempTopology = CreateCoFunctionalTopologyFrom(selectedTopology, deviceID);
            // getGraphicsModes fills modeList through the ref argument, using the temporary
            // topology that holds only the caller's view type and valid paths.
            new CDisplayConfig().getGraphicsModes(ref tempTopology, ref modeList);
            return PopulateResolutionList(modeList.SortedModeList);
        }
        
        internal ObservableCollection<string> PopulateResolutionList(IEnumerable<CDisplayConfig.CThreePipe_CSortedMode> sortedModeList)
        {
            var resolutionList = new ObservableCollection<string>();
            resolutionList.Clear();
            foreach (CDisplayConfig.CThreePipe_CSortedMode sortedMode in sortedModeList)
            {
                var resolution = String.Format(CultureInfo.CurrentUICulture, ServiceLibrary.Utils.LoadResource("ResolutionFormat"), sortedMode.U16HzRes ,sortedMode.U16VtRes);
                resolutionList.Add(resolution);
            }
            return resolutionList;
        }

        internal ObservableCollection<string> PopulateRefreshRateList(int resolutionIndex)
        {
            var refreshRateList = new ObservableCollection<string>();
            refreshRateList.Clear();
            // resolutionIndex must be a valid index into the list PopulateResolutionList returned,
            // since both follow SortedModeList order.
            foreach (var sortedModeDetails in modeList.SortedModeList[resolutionIndex].ModeInfo)
            {
                int refreshRate = sortedModeDetails.SupportedRefreshRate.u16RefreshRate;
                bool isInterlaced = sortedModeDetails.SupportedRefreshRate.IsInterlaced;
                refreshRateList.Add(Utils.RefreshRateText(refreshRate,isInterlaced));
            }
            return refreshRateList;
        }

        internal ushort PopulateScalingList(int resolutionIndex, int refreshrateIndex)
        {
            return modeList.SortedModeList[resolutionIndex].ModeInfo[refreshrateIndex].SupportedCompensation.U16Compensation;
        }
        internal ushort PopulateRotationList(int resolutionIndex, int refreshrateIndex)
        {
            return (ushort)modeList.SortedModeList[resolutionIndex].ModeInfo[refreshrateIndex].SupportedRotation;
        }

        private CTopology CreateCoFunctionalTopologyFrom(CTopology selTopology, uint deviceID)
        {
            var topology = new CTopology {OpMode = {ViewType = selTopology.OpMode.ViewType, U16NActiveDevices = selTopology.OpMode.U16NActiveDevices}};
            for (int i = 0; i < selTopology.PathInfo.Count; i++)
            {
                // Paths with an invalid ordinal are left out, so U32NumOfPaths counts only the
                // kept ones: three paths with one invalid give two.
                if (selTopology.PathInfo[i].EImpOrdinal == Imp_Ordinal.IMP_ORDINAL_INVALID) continue;
                topology.PathInfo.Add(selTopology.PathInfo[i]);
                // The path whose target is deviceID asks for source modes and the others are
                // marked to be ignored; the mark is written to the entry in selTopology, so the
                // caller's topology changes as well.
                selTopology.PathInfo[i].EModeInfoType = deviceID == selTopology.PathInfo[i].TargetDevice.U32DeviceID ? ModeInfoType.SOURCE_MODE : ModeInfoType.VIEWPORT_CNL_IGNORE;
            }
            topology.U32NumOfPaths = (UInt32) topology.PathInfo.Count;
            return topology;
        }

        internal string OptimalRefreshRateText
        {
            get { return Utils.RefreshRateText(OptimalMode.U16OptimalRefreshRate, OptimalMode.BIsInterlaced); }
        }
        internal string OptimalResolutionText
        {
            get { return Utils.ResolutionText(OptimalMode.U16OptimalHzRes, OptimalMode.U16OptimalVtRes); }
        }
    }
}
