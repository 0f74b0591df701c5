/*
 * Checks the Risk Of Options menu that the plug-in builds and how its entries feed back into the
 * config. Each test starts the plug-in with the menu on, finds an option by its key through the
 * host and sets its config entry. A change is expected to toggle its feature at once, be saved to
 * the plug-in's .cfg file and be clamped to the option's range. The layout test fixes the count
 * and order: seven general options, then six checkbox-and-slider pairs.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using RiskOfOptions;
using RiskOfOptions.Options;
using Xunit;

namespace RailgunnerTweaks.Tests
{
    public class SettingsTests : PluginTest
    {
        [Fact]
        public void AnOptionTurnedOffUnhooksItsFeatureAndIsSaved()
        {
            Start(withRiskOfOptions: true);
            CheckBoxOption option = Host.FindOption<CheckBoxOption>("EnableVariableZoom");

            option.configEntry.Value = false;
            Assert.Contains("Variable zoom: disabled", Log);
            Assert.Contains("EnableVariableZoom = False", File.ReadAllText(Path.Combine(configPath, "Fentatra.RailgunnerTweaks.cfg")));

            option.configEntry.Value = true;
            // One "enabled" line comes from the start and the second from turning the option back
            // on.
            Assert.Equal(2, Regex.Matches(Log, "Variable zoom: enabled").Count);
        }

        [Fact]
        public void OptionsAreRegisteredOnlyWithRiskOfOptions()
        {
            Start();
            Assert.Empty(ModSettingsManager.options);
            Assert.Contains("RailgunnerTweaks loaded.", Log);
            // Unhooks the first plug-in so that the second start below is the only one hooked.
            Stop();

            Start(withRiskOfOptions: true);
            Assert.Equal(19, ModSettingsManager.options.Count);
            Assert.All(ModSettingsManager.options.Take(7), option => Assert.Equal(PluginConfig.GeneralSection, option.Entry.Section));
            Assert.Equal(new[] { 0f, 1f, 0.05f }, Slider(Host.FindOption<StepSliderOption>("ZoomTransitionTime")));
            IntSliderOption sensitivity = Host.FindOption<IntSliderOption>("ScopedSensitivityPercent");
            Assert.Equal((1, 100), (sensitivity.config.min, sensitivity.config.max));
            // i runs 7, 9, …, 17: each level's on/off box sits at i and its slider, 1 to 10 in
            // steps of 0.1, at i + 1.
            for (int i = 7; i < 19; i += 2)
            {
                Assert.IsType<CheckBoxOption>(ModSettingsManager.options[i]);
                Assert.Equal(new[] { 1f, 10f, 0.1f }, Slider((StepSliderOption)ModSettingsManager.options[i + 1]));
            }

            Assert.NotEmpty(ModSettingsManager.description);
            Assert.Equal(64f, ModSettingsManager.icon.rect.width);
        }

        [Fact]
        public void ValuesPastTheirRangeAreClamped()
        {
            Start(withRiskOfOptions: true);

            Host.FindOption<IntSliderOption>("ScopedSensitivityPercent").configEntry.Value = 150;
            Host.FindOption<StepSliderOption>("DefaultLevel1").configEntry.Value = 12f;

            // 150 is held to the slider's maximum of 100, and 12 to 10.
            Assert.Equal(100, PluginConfig.ScopedSensitivityPercent.Value);
            Assert.Equal(10f, PluginConfig.DefaultLevel[0].Value);
        }

        private static float[] Slider(StepSliderOption option)
        {
            return new[] { option.config.min, option.config.max, option.config.increment };
        }
    }
}
