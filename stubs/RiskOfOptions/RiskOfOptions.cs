// Stand-in for the Risk of Options plug-in: the mod's settings page is only kept, not drawn, so the host can list the
// options and set a value through one as a player would.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static Sprite icon;
        public static string description;
        public static readonly List<BaseOption> options = new List<BaseOption>();

        public static void SetModIcon(Sprite iconSprite)
        {
            icon = iconSprite;
        }

        public static void SetModDescription(string modDescription)
        {
            description = modDescription;
        }

        /// <summary>
        /// The option is only appended to one shared list in this stub, whereas Risk of Options
        /// files each option under the calling plug-in's mod and builds its settings UI.
        /// </summary>
        public static void AddOption(BaseOption option)
        {
            options.Add(option);
        }
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class StepSliderConfig
    {
        public float min;
        public float max;
        public float increment;
    }

    public class IntSliderConfig
    {
        public int min;
        public int max;
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public abstract ConfigEntryBase Entry { get; }
    }

    /// <summary>An option that shows and sets one config entry.</summary>
    public abstract class ConfigOption<T> : BaseOption
    {
        public readonly ConfigEntry<T> configEntry;

        protected ConfigOption(ConfigEntry<T> configEntry)
        {
            this.configEntry = configEntry;
        }

        public override ConfigEntryBase Entry => configEntry;
    }

    public class CheckBoxOption : ConfigOption<bool>
    {
        public CheckBoxOption(ConfigEntry<bool> configEntry) : base(configEntry) { }
    }

    public class StepSliderOption : ConfigOption<float>
    {
        public readonly StepSliderConfig config;

        public StepSliderOption(ConfigEntry<float> configEntry, StepSliderConfig config) : base(configEntry)
        {
            this.config = config;
        }
    }

    public class IntSliderOption : ConfigOption<int>
    {
        public readonly IntSliderConfig config;

        public IntSliderOption(ConfigEntry<int> configEntry, IntSliderConfig config) : base(configEntry)
        {
            this.config = config;
        }
    }
}
