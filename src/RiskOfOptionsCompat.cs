/*
 * Adds this plugin's settings to the Risk Of Options menu: an icon from an embedded PNG, a
 * description, and checkboxes and sliders bound to PluginConfig entries. IsInstalled tests for the
 * options plugin by its GUID, so a caller can check it before calling Register.
 */
using System.IO;
using System.Runtime.CompilerServices;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RailgunnerTweaks
{
    internal static class RiskOfOptionsCompat
    {
        public const string PluginGUID = "com.rune580.riskofoptions";

        public static bool IsInstalled
        {
            get
            {
                // Chainloader.PluginInfos is keyed by plugin GUID, so this is true only when the
                // options plugin has been loaded.
                return Chainloader.PluginInfos.ContainsKey(PluginGUID);
            }
        }

        /// <summary>
        /// NoInlining keeps this method a separate JIT unit, so the RiskOfOptions types it uses are
        /// resolved only when it runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Register()
        {
            Sprite icon = LoadIcon();
            // Unity's object-to-bool conversion is false for a null sprite, so a missing or
            // unreadable icon is skipped.
            if (icon)
                ModSettingsManager.SetModIcon(icon);
            ModSettingsManager.SetModDescription("Quality-of-life tweaks for Railgunner: variable scope zoom, scoped sensitivity options, and optional removal of decorative HUD elements. Every feature can be turned off, in which case the game behaves as vanilla.");

            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.EnableVariableZoom));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.InvertScroll));
            ModSettingsManager.AddOption(new StepSliderOption(PluginConfig.ZoomTransitionTime, new StepSliderConfig { min = 0f, max = PluginConfig.MaxTransitionTime, increment = 0.05f }));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.ZeroMonitorMatch));
            ModSettingsManager.AddOption(new IntSliderOption(PluginConfig.ScopedSensitivityPercent, new IntSliderConfig { min = PluginConfig.MinScopedSensitivity, max = PluginConfig.MaxScopedSensitivity }));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.HideCrosshairFlavor));
            ModSettingsManager.AddOption(new CheckBoxOption(PluginConfig.HideDefaultScopeFrame));

            // The default and alternate level sets each add a checkbox followed by its zoom
            // slider, in index order.
            AddLevels(PluginConfig.DefaultLevelEnabled, PluginConfig.DefaultLevel);
            AddLevels(PluginConfig.AlternateLevelEnabled, PluginConfig.AlternateLevel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddLevels(BepInEx.Configuration.ConfigEntry<bool>[] enabled, BepInEx.Configuration.ConfigEntry<float>[] values)
        {
            // The loop runs over the length of enabled and reads values with the same index, so
            // values must be at least as long as enabled.
            for (int i = 0; i < enabled.Length; i++)
            {
                ModSettingsManager.AddOption(new CheckBoxOption(enabled[i]));
                ModSettingsManager.AddOption(new StepSliderOption(values[i], new StepSliderConfig { min = PluginConfig.MinZoom, max = PluginConfig.MaxZoom, increment = PluginConfig.ZoomStep }));
            }
        }

        // Stream may be missing if the resource was not embedded; return null then.
        private static Sprite LoadIcon()
        {
            using (Stream stream = typeof(RiskOfOptionsCompat).Assembly.GetManifestResourceStream("RailgunnerTweaks.icon.png"))
            {
                if (stream == null) return null;
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    // The 2x2 size is only a starting size, because LoadImage resizes the texture
                    // to the PNG's own dimensions.
                    Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    if (!ImageConversion.LoadImage(tex, ms.ToArray()))
                        return null;
                    // The sprite covers the whole loaded texture and has its pivot at the centre.
                    return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            }
        }
    }
}
