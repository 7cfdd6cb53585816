using System.Linq;
using GfxUIMetro.Display;
using ServiceLibrary;
using Xunit;
using DisplayUtils = GfxUIMetro.Display.Utils;
using Monitor = GfxUIMetro.Display.Monitor;

namespace GfxUIMetro.Tests
{
    /// <summary>
    /// The Display page's jobs that need no WPF, on the stand-in's machine: built-in panel (primary)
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
            srvc.GetAvailableDevicesFromSrvc(ref topology.DetectedDevices);
            DisplayUtils.Init(topology.DetectedDevices.U32DeviceID);
            CTopology active = topology.ActiveTopology;
            srvc.GetCurrentConfigFromSrvc(ref active);
            topology.UpdateConnectedDeviceList();
            topology.SetSelectedTopologyAsCurrent();
        }

        [Fact]
        public void LayoutShowsTheActiveDisplaysByNameAndTheConnectedOneThatIsOff()
        {
            CTopology selected = topology.SelectedTopology;

            Assert.True(selected.OpMode.IsExtended);
            Assert.Equal(new[] { "Built-in Display", "Digital Television Monitor A" }, selected.PathInfo.Select(p => new Monitor(p).DeviceName));
            Assert.Equal(1920, selected.PathInfo[1].Position.ILeft);
            Assert.Equal(3, topology.NumberOfConnectedDevices);
            Assert.Equal(FakeDriver.DpMonitor, topology.FindConnectedDeviceNotIn(selected));
            Assert.Equal("Digital Display Monitor B", DisplayUtils.GetDeviceDisplayStrings(FakeDriver.DpMonitor));
        }

        [Fact]
        public void ModeListOfADisplayComesFromTheDriver()
        {
            Modes modes = new Modes();

            Assert.Equal(new[] { "800 x 600", "1024 x 768", "1280 x 720", "1920 x 1080" }, modes.PopulateModeList(FakeDriver.HdmiMonitor, topology.SelectedTopology));
            Assert.Equal(new[] { "60p Hz", "50p Hz", "30p Hz", "60i Hz" }, modes.PopulateRefreshRateList(3));
            Assert.Equal(0x07, modes.PopulateScalingList(3, 3));
            Assert.Equal(0x07, modes.PopulateRotationList(3, 3));
            Assert.Equal("1920 x 1080", modes.OptimalResolutionText);
        }

        [Fact]
        public void ApplySendsTheSelectedModeAndPositionAndRevertRestoresTheActiveLayout()
        {
            CPathInfo hdmi = topology.SelectedTopology.PathInfo[1];
            hdmi.CurrentHzRes = 1280;
            hdmi.CurrentVtRes = 720;
            hdmi.CurrentRefreshRate = 50;
            new Monitor(hdmi).SetPositionData(-1280, 0);
            CSystemConfig revert = topology.GetSelectedSystemConfig(topology.ActiveTopology);

            Assert.True(srvc.SetConfiguration(topology.GetSelectedSystemConfig()));
            CTopology now = new CTopology();
            srvc.GetCurrentConfigFromSrvc(ref now);
            CPathInfo applied = now.PathInfo[now.FindPathIndex(FakeDriver.HdmiMonitor)];
            Assert.Equal(new[] { 1280, 720, 50 }, new int[] { applied.CurrentHzRes, applied.CurrentVtRes, applied.CurrentRefreshRate });
            Assert.Equal(new[] { -1280, 0 }, new[] { applied.Position.ILeft, applied.Position.IRight });

            Assert.True(srvc.SetConfiguration(revert));
            srvc.GetCurrentConfigFromSrvc(ref now);
            applied = now.PathInfo[now.FindPathIndex(FakeDriver.HdmiMonitor)];
            Assert.Equal(new[] { 1920, 1080, 60 }, new int[] { applied.CurrentHzRes, applied.CurrentVtRes, applied.CurrentRefreshRate });
            Assert.Equal(1920, applied.Position.ILeft);
        }

        [Fact]
        public void ColourOfOneChannelReachesTheDisplayAndTheBackupRestoresIt()
        {
            ColorUtils.CColor color = new ColorUtils.CColor { device = new CDevice(FakeDriver.HdmiMonitor) };
            color.FillColorInfo();
            ColorUtils.CColor backup = (ColorUtils.CColor)color.Clone();

            color.Brightness.I32CurrentValues[0] = 20;
            color.SetColor(color.device);
            ColorUtils.CColor read = new ColorUtils.CColor { device = new CDevice(FakeDriver.HdmiMonitor) };
            read.FillColorInfo();
            Assert.Equal(new[] { 20, 0, 0 }, read.Brightness.I32CurrentValues);

            ColorUtils.CColor restored = (ColorUtils.CColor)backup.Clone();
            restored.SetColor(restored.device);
            read.FillColorInfo();
            Assert.Equal(new[] { 0, 0, 0 }, read.Brightness.I32CurrentValues);
        }
    }
}
