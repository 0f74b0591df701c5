/*
 * Declares and binds the config entries the features read: general toggles for crosshair hiding,
 * variable zoom, scroll direction, transition time and scoped sensitivity, plus three enable flags
 * and three magnification values per scope. Bind must be called before any feature reads an entry,
 * since every field stays null until then. The per-scope entries live in fixed-size arrays indexed
 * by level minus one. One shared helper fills these arrays, so both scopes get the same key
 * pattern.
 */
using System.Globalization;
using BepInEx.Configuration;
using UnityEngine;

namespace RailgunnerTweaks
{
    /// <summary>Settings for Railgunner's scopes.</summary>
    internal static class PluginConfig
    {
        public const string GeneralSection = "General";
        public const string DefaultZoomSection = "Zoom - Default";
        public const string AlternateZoomSection = "Zoom - Alternate";

        /// <summary>
        /// Magnification bounds shared by the config's acceptable range and by the level builder,
        /// which clamps again when it reads the values.
        /// </summary>
        public const float MinZoom = 1f;
        public const float MaxZoom = 10f;
        public const float ZoomStep = 0.1f;
        public const float MaxTransitionTime = 1f;

        /// <summary>
        /// The default is the maximum, 100, which leaves sensitivity unchanged and by itself does
        /// not turn the sensitivity feature on.
        /// </summary>
        public const int MinScopedSensitivity = 1;
        public const int MaxScopedSensitivity = 100;

        public static ConfigEntry<bool> HideCrosshairFlavor;
        public static ConfigEntry<bool> HideDefaultScopeFrame;

        public static ConfigEntry<bool> EnableVariableZoom;
        public static ConfigEntry<bool> InvertScroll;
        public static ConfigEntry<float> ZoomTransitionTime;
        public static ConfigEntry<bool> ZeroMonitorMatch;
        public static ConfigEntry<int> ScopedSensitivityPercent;

        /// <summary>
        /// Each array has one slot per zoom level, with level 1 at index 0. BindLevels fills all
        /// three slots of each array.
        /// </summary>
        public static readonly ConfigEntry<bool>[] DefaultLevelEnabled = new ConfigEntry<bool>[3];
        public static readonly ConfigEntry<float>[] DefaultLevel = new ConfigEntry<float>[3];
        public static readonly ConfigEntry<bool>[] AlternateLevelEnabled = new ConfigEntry<bool>[3];
        public static readonly ConfigEntry<float>[] AlternateLevel = new ConfigEntry<float>[3];

        public static void Bind(ConfigFile config)
        {
            HideCrosshairFlavor = config.Bind(
                GeneralSection,
                nameof(HideCrosshairFlavor),
                true,
                "Hides the decorative yellow frame and status text around Railgunner's crosshair. Takes effect on your next scope-in.");

            HideDefaultScopeFrame = config.Bind(
                GeneralSection,
                nameof(HideDefaultScopeFrame),
                true,
                "Hides the pink frame and zoom text inside the default sniper's scope. Takes effect on your next scope-in.");

            EnableVariableZoom = config.Bind(
                GeneralSection,
                nameof(EnableVariableZoom),
                true,
                "Lets you change the scope's zoom with the mouse wheel.");

            InvertScroll = config.Bind(
                GeneralSection,
                nameof(InvertScroll),
                false,
                "When off, scrolling up zooms in. When on, scrolling down zooms in.");

            ZoomTransitionTime = config.Bind(
                GeneralSection,
                nameof(ZoomTransitionTime),
                0.1f,
                new ConfigDescription("How long a zoom change takes, in seconds. 0 makes it instant.", new AcceptableValueRange<float>(0f, MaxTransitionTime)));

            ZeroMonitorMatch = config.Bind(
                GeneralSection,
                nameof(ZeroMonitorMatch),
                true,
                "While scoped, scales mouse sensitivity with 0% monitor match (focal length scaling), so aiming feels consistent at every zoom level.");

            // Defaults to 100 percent, so scoped and unscoped sensitivity match unless the user
            // lowers it.
            ScopedSensitivityPercent = config.Bind(
                GeneralSection,
                nameof(ScopedSensitivityPercent),
                MaxScopedSensitivity,
                new ConfigDescription("Mouse sensitivity while scoped, as a percentage, applied on top of the scaling above. 100 means same sensitivity scoped or unscoped.", new AcceptableValueRange<int>(MinScopedSensitivity, MaxScopedSensitivity)));

            // The vanilla zoom value appears only in the description text, while the bound
            // defaults are 2, 4 and 8.
            BindLevels(
                config,
                DefaultZoomSection,
                "Default",
                "default sniper",
                3.6f,
                new[] { 2f, 4f, 8f },
                DefaultLevelEnabled,
                DefaultLevel);

            BindLevels(
                config,
                AlternateZoomSection,
                "Alternate",
                "alternate sniper",
                2.2f,
                new[] { 2f, 3f, 5f },
                AlternateLevelEnabled,
                AlternateLevel);
        }

        private static void BindLevels(
            ConfigFile config,
            string section,
            string keyPrefix,
            string weaponName,
            float vanillaZoom,
            float[] defaults,
            ConfigEntry<bool>[] enabled,
            ConfigEntry<float>[] values)
        {
            string vanillaZoomText = Format(vanillaZoom);

            // The loop count matches the arrays' fixed length of three, so each defaults array
            // must supply at least three values.
            for (int i = 0; i < 3; i++)
            {
                int level = i + 1;

                // Keys follow a fixed pattern, for example "DefaultLevel2Enabled" and
                // "DefaultLevel2" in the "Zoom - Default" section.
                enabled[i] = config.Bind(
                    section,
                    $"{keyPrefix}Level{level}Enabled",
                    true,
                    $"Whether zoom level {level} is available for the {weaponName}. If every level is disabled, this scope uses vanilla zoom.");

                values[i] = config.Bind(
                    section,
                    $"{keyPrefix}Level{level}",
                    defaults[i],
                    new ConfigDescription(
                        $"Level {level} zoom amount for {weaponName}. Vanilla zoom is {vanillaZoomText}x at 60 FOV, mod default is {Format(defaults[i])}x.",
                        new AcceptableValueRange<float>(MinZoom, MaxZoom)));
            }
        }

        /// <summary>
        /// The "0.##" format with invariant culture gives at most two decimals and a dot separator
        /// whatever the player's locale, for example 3.6 becomes "3.6" and 2 becomes "2".
        /// </summary>
        private static string Format(float value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
