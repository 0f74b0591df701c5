/*
 * Checks what a fresh start leaves behind: a config file with every setting at its default, and
 * one log line per feature, each tagged with the source file and line it came from. It also checks
 * that a value edited in the file between two starts is the one read at the second start.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace RailgunnerTweaks.Tests
{
    public class StartTests : PluginTest
    {
        private string ConfigFile => Path.Combine(configPath, "Fentatra.RailgunnerTweaks.cfg");

        [Fact]
        public void StartWritesEveryDefaultAndLogsEachFeature()
        {
            Start();

            string config = File.ReadAllText(ConfigFile);
            Assert.Equal(19, Regex.Matches(config, @"^\w+ = ", RegexOptions.Multiline).Count);
            Assert.Contains("DefaultLevel2 = 4", config);
            Assert.Contains("AlternateLevel1 = 2", config);
            Assert.Contains("ScopedSensitivityPercent = 100", config);
            Assert.Contains("ZoomTransitionTime = 0.1", config);

            foreach (string message in new[] { "Crosshair hiding: enabled", "Variable zoom: enabled", "Scoped sensitivity: enabled", "RailgunnerTweaks loaded." })
            {
                Assert.Matches(@"\[Info:RailgunnerTweaks\] \[\w+\.cs:\d+\] " + Regex.Escape(message), Log);
            }
        }

        [Fact]
        public void ValueEditedInTheFileIsReadAtTheNextStart()
        {
            Start();
            // Unhooks the first start's features before the file is changed and the plug-in is
            // started again.
            Stop();
            File.WriteAllText(ConfigFile, File.ReadAllText(ConfigFile).Replace("DefaultLevel2 = 4", "DefaultLevel2 = 5"));

            Start();

            Assert.Equal(5f, PluginConfig.DefaultLevel[1].Value);
        }
    }
}
