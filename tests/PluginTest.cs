using System;
using System.IO;
using Example;
using RiskOfOptions;
using Xunit;

// The plug-in, the stand-ins and the console are shared by every test, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RailgunnerTweaks.Tests
{
    /// <summary>Each test starts the plug-in as the example does, in a config directory of its own, and reads what it logs.</summary>
    public abstract class PluginTest : IDisposable
    {
        protected readonly string configPath = Directory.CreateTempSubdirectory().FullName;
        private readonly StringWriter log = new StringWriter();
        private readonly TextWriter console = Console.Out;

        protected PluginTest()
        {
            Console.SetOut(log);
            ModSettingsManager.options.Clear();
        }

        protected string Log => log.ToString();

        protected RailgunnerTweaksPlugin Start(bool withRiskOfOptions = false)
        {
            return Host.StartPlugin(configPath, withRiskOfOptions);
        }

        /// <summary>Unhooks every feature through its settings, so the next plug-in started is the only one hooked.</summary>
        protected static void Stop()
        {
            PluginConfig.EnableVariableZoom.Value = false;
            PluginConfig.HideCrosshairFlavor.Value = false;
            PluginConfig.HideDefaultScopeFrame.Value = false;
            PluginConfig.ZeroMonitorMatch.Value = false;
            PluginConfig.ScopedSensitivityPercent.Value = 100;
        }

        public void Dispose()
        {
            Stop();
            Console.SetOut(console);
            Directory.Delete(configPath, true);
        }
    }
}
