/*
 * Checks that CommandLine accepts switches written with "-" or "/", sets the silent and force
 * modes, and turns the password file into a full path. It asks for usage on an unknown switch, or
 * on -p with no file after it.
 */
using System.IO;
using Xunit;

namespace FDSetup.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void SwitchesSetTheModesAndAnAbsolutePasswordFile()
        {
            // "pw.bin" is relative, so the expected path below is resolved against the current
            // directory.
            CommandLine cmd = new CommandLine(new[] { "-s", "/F", "-p", "pw.bin" });

            Assert.True(cmd.SilentMode);
            Assert.True(cmd.ForceInstallMode);
            Assert.Equal(Path.GetFullPath("pw.bin"), cmd.PasswordFile);
            Assert.False(cmd.ShowUsages);
        }

        [Theory]
        [InlineData("-x")]
        [InlineData("-p")]
        public void UnknownSwitchOrMissingFileShowsUsage(string arg)
        {
            Assert.True(new CommandLine(new[] { "-s", arg }).ShowUsages);
        }
    }
}
