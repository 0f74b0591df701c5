/*
 * Entry point of the plugin. On Awake it sets up logging, binds the config, creates the three
 * features and lets each one hook itself if its settings call for it. Every later setting change
 * runs Refresh and then OnConfigChanged on every feature, so hooks attach or detach without a
 * restart. Options-menu registration happens only when the soft dependency is installed.
 */
using BepInEx;
using Path = System.IO.Path;

namespace RailgunnerTweaks
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(RiskOfOptionsCompat.PluginGUID, BepInDependency.DependencyFlags.SoftDependency)]
    public class RailgunnerTweaksPlugin : BaseUnityPlugin
    {
        public const string PluginAuthor = "Fentatra";
        public const string PluginName = "RailgunnerTweaks";
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginVersion = "1.0.0";

        private Feature[] features;

        public void Awake()
        {
            // Logging is initialised first because Refresh writes log lines and Log dereferences
            // its source.
            Log.Init(Logger);

            // The config must be bound before the features refresh, because each ShouldBeHooked
            // reads config entries.
            PluginConfig.Bind(Config);
            features = new Feature[]
            {
                new CrosshairHider(),
                new VariableZoom(),
                new ScopedSensitivity()
            };
            foreach (Feature feature in features)
            {
                feature.Refresh();
            }

            Config.SettingChanged += (_, args) =>
            {
                foreach (Feature feature in features)
                {
                    feature.Refresh();
                    feature.OnConfigChanged(args.ChangedSetting);
                }
            };

            if (RiskOfOptionsCompat.IsInstalled)
            {
                RiskOfOptionsCompat.Register();
            }

            Log.Info($"{PluginName} loaded.");
        }
    }
}
