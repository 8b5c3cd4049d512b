using game.util;
using Xunit;

namespace Game.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void SwitchesAreParsedAsMonogameProgramReadsThem()
        {
            var arguments = new Arguments(new[] { "-windowed", "-width", "800", "--level=office", "/x:12", "-vsync", "false", "-ddebug" });

            Assert.True(arguments.HasParam("windowed"));
            Assert.True(arguments.GetBoolParam("windowed"));
            Assert.Equal(800, arguments.GetIntParam("width"));
            Assert.Equal("office", arguments.GetStringParam("level"));
            Assert.Equal(12, arguments.GetIntParam("x"));
            Assert.False(arguments.GetBoolParam("vsync", true));
            Assert.True(arguments.HasParam("ddebug"));
            Assert.False(arguments.HasParam("nosteam"));
        }
    }
}
