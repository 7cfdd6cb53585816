/*
 * Runs the Display page's data steps against FakeDriver. The constructor detects devices, reads
 * the current configuration and makes it the selected topology; each test then edits the topology,
 * Monitor or colour objects and checks what the driver gives back. Monitor.CurrentSelectedOpMode
 * is static and shared, so tests that use it set it first. The collection keeps these tests from
 * running in parallel with other tests that use FakeDriver.
 */
using System.Linq;
using GfxUIMetro.Display;
using ServiceLibrary;
using Xunit;
using DisplayUtils = GfxUIMetro.Display.Utils;
using Monitor = GfxUIMetro.Display.Monitor;

namespace GfxUIMetro.Tests
{
    /// <summary>
    /// What the Display page does without WPF, on the stand-in's machine: built-in panel (primary)
    /// and HDMI monitor extended at 1920 x 1080, DisplayPort monitor connected but off.
    /// </summary>
    [Collection("FakeDriver")]
    public class DisplayTests
    {
        private readonly CallGfxSrvc srvc = new CallGfxSrvc();
        private readonly Topology topology = new Topology();

        public DisplayTests()
        {
            // The steps of Topology.UpdateConfigData, without MaxActiveDevices (a field of the window).
            FakeDriver.Reset();
            // Devices must be detected first, because Utils.Init takes their ids.
            srvc.GetAvailableDevicesFromSrvc(ref topology.DetectedDevices);
            DisplayUtils.Init(topology.DetectedDevices.U32DeviceID);
            CTopology active = topology.ActiveTopology;
            srvc.GetCurrentConfigFromSrvc(ref active);
            // The connected list is built before the selected topology is copied from the current
            // one.
            topology.UpdateConnectedDeviceList();
            topology.SetSelectedTopologyAsCurrent();
        }

        [Fact]
        public void LayoutShowsTheActiveDisplaysByNameAndTheConnectedOneThatIsOff()
        {
            CTopology selected = topology.SelectedTopology;

            Assert.True(selected.OpMode.IsExtended);
            // Paths are listed in ordinal order: the built-in panel first, then HDMI.
            Assert.Equal(new[] { "Built-in Display", "Digital Television Monitor A" }, selected.PathInfo.Select(p => new Monitor(p).DeviceName));
            // HDMI starts at 1920, right after the 1920-wide panel.
            Assert.Equal(1920, selected.PathInfo[1].Position.ILeft);
            Assert.Equal(3, topology.NumberOfConnectedDevices);
            // Of the three connected displays two are active, and the one not in the selection is
            // the DisplayPort monitor.
            Assert.Equal(FakeDriver.DpMonitor, topology.FindConnectedDeviceNotIn(selected));
            Assert.Equal("Digital Display Monitor B", DisplayUtils.GetDeviceDisplayStrings(FakeDriver.DpMonitor));
        }

        [Fact]
        public void ModeListOfADisplayComesFromTheDriver()
        {
            Modes modes = new Modes();

            Assert.Equal(new[] { "800 x 600", "1024 x 768", "1280 x 720", "1920 x 1080" }, modes.PopulateModeList(FakeDriver.HdmiMonitor, topology.SelectedTopology));
            Assert.Equal(new[] { "60p Hz", "50p Hz", "30p Hz", "60i Hz" }, modes.PopulateRefreshRateList(3));
            // Both calls return bit masks, which IsSupported filters below.
            ushort scalings = modes.PopulateScalingList(3, 3);
            ushort rotations = modes.PopulateRotationList(3, 3);
            Assert.Equal(new[] { "Center Image", "Scale Full Screen", "Maintain Aspect Ratio" }, DisplayUtils.GetScalingStrings().Where(s => s.IsSupported(scalings)).Select(DisplayUtils.GetScalingText));
            Assert.Equal(new[] { "Landscape", "Portrait", "Landscape (flipped)", "Portrait (flipped)" }, DisplayUtils.RotationStrings.Where(r => r.IsSupported(rotations)).Select(r => r.ToString()));
            Assert.Equal("1920 x 1080", modes.OptimalResolutionText);
        }

        [Fact]
        public void CloneGivesEveryActiveDisplayTheModeAndPlacesEachNextToThePreviousOne()
        {
            topology.SelectedTopology.OpMode.ViewType = eViewType.Clone;
            topology.SetAllActiveMonitorTo(1280, 720, 0);
            // Every active path now has the chosen mode.
            Assert.All(topology.SelectedTopology.PathInfo, p => Assert.Equal(new[] { 1280, 720 }, new int[] { p.CurrentHzRes, p.CurrentVtRes }));

            Assert.True(srvc.SetConfiguration(topology.GetSelectedSystemConfig()));
            CTopology active = topology.ActiveTopology;
            srvc.GetCurrentConfigFromSrvc(ref active);
            topology.SetSelectedTopologyAsCurrent();
            CPosition hdmi = topology.SelectedTopology.PathInfo[1].Position;
            Assert.Equal(eViewType.Clone, topology.CurrentActiveOpMode);
            // After the apply the panel is 1280 wide, so HDMI is placed at left 1280, top 0.
            Assert.Equal(new[] { 1280, 0 }, new[] { hdmi.ILeft, hdmi.ITop });
        }

        [Fact]
        public void SwitchingTheOnlyOtherDisplayOffGivesSingleAndOnAgainTheViewItHad()
        {
            // As MonitorControlsInPanel joins the page's opmode and Toggle switches a display.
            Monitor.CurrentSelectedOpMode = topology.SelectedTopology.OpMode;
            Monitor hdmi = new Monitor(topology.SelectedTopology.PathInfo[1]);
            hdmi.InitMonitor(Monitor.CurrentSelectedOpMode);

            // With one display left, the opmode reads as single and its ViewType is Clone.
            hdmi.BIsDeviceOn = false;
            Assert.True(Monitor.CurrentSelectedOpMode.IsSPSD);
            Assert.Equal(eViewType.Clone, Monitor.CurrentSelectedOpMode.ViewType);
            Assert.Equal(1, topology.GetNumActiveDevices());

            // LastSetOpMode keeps the view recorded by InitMonitor. Putting it back, switching the
            // display on and making it secondary gives an extended layout again.
            Monitor.CurrentSelectedOpMode.ViewType = hdmi.LastSetOpMode.ViewType;
            hdmi.BIsDeviceOn = true;
            hdmi.ImpOrdinal = Imp_Ordinal.IMP_ORDINAL_SEC;
            Assert.True(Monitor.CurrentSelectedOpMode.IsExtended);
            Assert.Equal(2, topology.GetNumActiveDevices());
        }

        [Fact]
        public void SwitchingThePrimaryOffMovesEachOrdinalUp()
        {
            // A third path is added for the DisplayPort monitor, with three displays active.
            topology.SelectedTopology.PathInfo.Add(new CPathInfo { TargetDevice = new CDevice(FakeDriver.DpMonitor), EImpOrdinal = Imp_Ordinal.IMP_ORDINAL_THIRD });
            topology.SelectedTopology.OpMode.U16NActiveDevices = 3;
            Monitor.CurrentSelectedOpMode = topology.SelectedTopology.OpMode;

            // As MonitorControlsInPanel.Toggle switches off the primary.
            topology.UpdateImpOrdinalsInSelectedTopology();
            new Monitor(topology.SelectedTopology.PathInfo[0]).BIsDeviceOn = false;

            CSystemConfig config = topology.GetSelectedSystemConfig();
            Assert.Equal(2, config.OpMode.U16NActiveDevices);
            // With the primary off, HDMI comes first and DisplayPort second.
            Assert.Equal(new[] { FakeDriver.HdmiMonitor, FakeDriver.DpMonitor }, new[] { config.DispCfg[0].DisplayDev.U32DeviceID, config.DispCfg[1].DisplayDev.U32DeviceID });
        }

        [Fact]
        public void DraggedDisplaysThatTouchDoNotOverlapButAreAttached()
        {
            // Rectangles are x, y, width, height.
            GfxRect panel = new GfxRect(0, 0, 1920, 1080);
            GfxRect touching = new GfxRect(1920, 0, 1280, 720);
            GfxRect apart = new GfxRect(2000, 0, 1280, 720);

            // A rectangle starting at x 1920 only shares the panel's edge, so the intersection is
            // empty.
            Assert.True(panel.GetIntersectionWith(touching).IsEmpty);
            Assert.False(panel.GetIntersectionWith(new GfxRect(1800, 100, 1280, 720)).IsEmpty);
            // Attached as MonitorPositions.GetAttachments tests it.
            GfxRect attachment = panel.ExpandByOne().GetIntersectionWith(touching);
            Assert.True(!attachment.IsEmpty && !DisplayUtils.IsZero(attachment.Width) && !DisplayUtils.IsZero(attachment.Height));
            // A snap tolerance of 0 is read as snapping off.
            Assert.True(DisplayUtils.IsZero(0.005) && !DisplayUtils.IsZero(10));
            // A gap of 80 at x 2000 stays empty even after the growth.
            Assert.True(panel.ExpandByOne().GetIntersectionWith(apart).IsEmpty);
        }

        [Fact]
        public void ApplySendsTheSelectedModeAndPositionAndRevertRestoresTheActiveLayout()
        {
            CPathInfo hdmi = topology.SelectedTopology.PathInfo[1];
            hdmi.CurrentHzRes = 1280;
            hdmi.CurrentVtRes = 720;
            hdmi.CurrentRefreshRate = 50;
            new Monitor(hdmi).SetPositionData(-1280, 0);
            // The revert config is taken from the active topology before the apply, so it holds
            // the layout as it was.
            CSystemConfig revert = topology.GetSelectedSystemConfig(topology.ActiveTopology);

            Assert.True(srvc.SetConfiguration(topology.GetSelectedSystemConfig()));
            CTopology now = new CTopology();
            srvc.GetCurrentConfigFromSrvc(ref now);
            CPathInfo applied = now.PathInfo[now.FindPathIndex(FakeDriver.HdmiMonitor)];
            Assert.Equal(new[] { 1280, 720, 50 }, new int[] { applied.CurrentHzRes, applied.CurrentVtRes, applied.CurrentRefreshRate });
            // Placed at -1280 with width 1280, the HDMI display's right edge is 0, the panel's
            // left edge.
            Assert.Equal(new[] { -1280, 0 }, new[] { applied.Position.ILeft, applied.Position.IRight });

            Assert.True(srvc.SetConfiguration(revert));
            srvc.GetCurrentConfigFromSrvc(ref now);
            applied = now.PathInfo[now.FindPathIndex(FakeDriver.HdmiMonitor)];
            // The revert brings back 1920 x 1080 at 60 and left 1920.
            Assert.Equal(new[] { 1920, 1080, 60 }, new int[] { applied.CurrentHzRes, applied.CurrentVtRes, applied.CurrentRefreshRate });
            Assert.Equal(1920, applied.Position.ILeft);
        }

        [Fact]
        public void ColourOfOneChannelReachesTheDisplayAndTheBackupRestoresIt()
        {
            ColorUtils.CColor color = new ColorUtils.CColor { device = new CDevice(FakeDriver.HdmiMonitor) };
            color.FillColorInfo();
            // The clone taken before the change is the backup.
            ColorUtils.CColor backup = (ColorUtils.CColor)color.Clone();

            color.Brightness.I32CurrentValues[0] = 20;
            color.SetColor(color.device);
            ColorUtils.CColor read = new ColorUtils.CColor { device = new CDevice(FakeDriver.HdmiMonitor) };
            read.FillColorInfo();
            // Only the first channel changed; the other two stay 0.
            Assert.Equal(new[] { 20, 0, 0 }, read.Brightness.I32CurrentValues);

            // The backup is cloned again, so it stays untouched.
            ColorUtils.CColor restored = (ColorUtils.CColor)backup.Clone();
            restored.SetColor(restored.device);
            read.FillColorInfo();
            Assert.Equal(new[] { 0, 0, 0 }, read.Brightness.I32CurrentValues);
        }
    }
}
