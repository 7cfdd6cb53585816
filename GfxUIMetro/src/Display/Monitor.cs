/*
 * Wraps one CPathInfo display path and exposes its device, current mode, ordinal and position. The
 * static CurrentSelectedOpMode is shared by every Monitor, and the BIsDeviceOn setter keeps its
 * active-device count and view type up to date. InitMonitor copies the operating mode and ordinal
 * into LastSetOpMode and LastSetordinal. SetPositionData writes the path's screen rectangle from
 * the current mode's resolution.
 */
using System;
using ServiceLibrary;

namespace GfxUIMetro.Display
{
    public class Monitor
    {
        /// <summary>
        /// A device counts as on whenever its ordinal is not IMP_NONE. The setter does not check
        /// the prior state, so setting true twice adds two devices, and setting true does not
        /// assign an ordinal.
        /// </summary>
        public bool BIsDeviceOn
        {
            get
            {
                return Imp_Ordinal.IMP_NONE != ImpOrdinal;
            }
            set
            {
                if (value)
                {
                    Monitor.CurrentSelectedOpMode.U16NActiveDevices++;
                }
                else
                {
                    Monitor.CurrentSelectedOpMode.U16NActiveDevices--;

                    this.ImpOrdinal = Imp_Ordinal.IMP_NONE;
                }

                // Single device is always Clone view, HW does not support the Single view . So only one device case, HW should repor clone

                if (Monitor.CurrentSelectedOpMode.U16NActiveDevices <= 1)
                    Monitor.CurrentSelectedOpMode.ViewType = eViewType.Clone;
            }
        }

        public CPathInfo PathInfo { set { pathInfo = value; } }

        public bool BIsPrimary 
        {
            get { return ImpOrdinal == Imp_Ordinal.IMP_PRIMARY; }
        }
        
        public CDevice DeviceID
        {
            get
            {
                return this.pathInfo.TargetDevice;
            }
        }

        public CThreePipe_CMode CurrentSelectedMode
        {
            get { return pathInfo.currentMode; }
        }

        public Imp_Ordinal ImpOrdinal
        {
            get { return pathInfo.EImpOrdinal; }
            set { pathInfo.EImpOrdinal = value; }
        }

        /// <summary>
        /// This static field is shared by all Monitor instances.
        /// </summary>
        public static COperatingMode CurrentSelectedOpMode;

        public COperatingMode LastSetOpMode;
        public Imp_Ordinal LastSetordinal;
        
        private CPathInfo pathInfo;

        public Monitor(CPathInfo pathInfo)
        {
            this.pathInfo = pathInfo;
            // These defaults of Extended view with two devices hold until InitMonitor runs.
            this.LastSetOpMode = new COperatingMode() { ViewType = eViewType.Extended, U16NActiveDevices = 2 };
            this.LastSetordinal = Imp_Ordinal.IMP_NONE;
        }

        public void InitMonitor(COperatingMode opmode)
        {
            // For SPSD modes the snapshot is recorded as Extended with two devices instead of the
            // mode's own values.
            if (opmode.IsSPSD)
            {
                this.LastSetOpMode.U16NActiveDevices = 2;
                this.LastSetOpMode.ViewType = eViewType.Extended;
            }
            else
            {
                this.LastSetOpMode.U16NActiveDevices = opmode.U16NActiveDevices;
                this.LastSetOpMode.ViewType = opmode.ViewType;
            }
            this.LastSetordinal = this.ImpOrdinal;
        }

        public string DeviceName
        {
            get
            {
                return Utils.GetDeviceDisplayStrings(this.DeviceID.U32DeviceID);

            }
        }

        public void SetPositionData(int x, int y)
        {
            this.pathInfo.Position.ILeft = x;
            this.pathInfo.Position.ITop = y;
            // Right and bottom are the origin plus the mode's resolution; for example, left 1920
            // with a 1280×1024 mode gives right 3200 and bottom top + 1024.
            this.pathInfo.Position.IRight = this.pathInfo.Position.ILeft + this.pathInfo.currentMode.U16HzRes;
            this.pathInfo.Position.IBottom = this.pathInfo.Position.ITop + this.pathInfo.currentMode.U16VtRes;
        }
    }
}
