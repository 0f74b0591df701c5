/*
 * Implements mouse-wheel zoom for both Railgunner scopes by hooking the scope states'
 * camera-override start and the active state's exit. When a local player's scope state starts a
 * new override, the override is recorded and its FOV is set from the scope's current
 * magnification. The per-frame driver then keeps rewriting that FOV until the override ends. Level
 * lists are built lazily from config and discarded when that scope's level settings change. Unhook
 * restores each tracked override's saved FOV, clears state and destroys the driver object.
 */
using System.Collections.Generic;
using EntityStates.Railgunner.Scope;
using RoR2;
using UnityEngine;

namespace RailgunnerTweaks
{
    /// <summary>
    /// Lets the mouse wheel change the scope's zoom by overriding the scope's FOV.
    /// Only the scope's own CameraParamsOverride is changed.
    /// Disabled levels are skipped, and if every level of a scope is disabled it uses its vanilla zoom.
    /// </summary>
    internal partial class VariableZoom : Feature
    {
        private const string RailgunnerBodyName = "RailgunnerBody";

        private BaseActive activeState;
        private Scope activeScope;
        private GameObject driverObject;

        public override string Name => "Variable zoom";

        protected override bool ShouldBeHooked => PluginConfig.EnableVariableZoom.Value;

        protected override void Hook()
        {
            On.EntityStates.Railgunner.Scope.BaseScopeState.StartScopeParamsOverride += BaseScopeState_StartScopeParamsOverride;
            On.EntityStates.Railgunner.Scope.BaseActive.OnExit += BaseActive_OnExit;

            // Hooks can't implement per-frame behaviour, so the mouse wheel and overrides are driven by a marked, undestroyable object
            driverObject = new GameObject($"{RailgunnerTweaksPlugin.PluginName}.{nameof(VariableZoom)}");
            Object.DontDestroyOnLoad(driverObject);
            // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes, so it
            // lives until Unhook destroys it.
            driverObject.hideFlags = HideFlags.HideAndDontSave;
            driverObject.AddComponent<Driver>().owner = this;
        }

        protected override void Unhook()
        {
            On.EntityStates.Railgunner.Scope.BaseScopeState.StartScopeParamsOverride -= BaseScopeState_StartScopeParamsOverride;
            On.EntityStates.Railgunner.Scope.BaseActive.OnExit -= BaseActive_OnExit;

            // Restoring originalFov returns overrides still in use to vanilla zoom when the
            // feature is switched off mid-scope.
            foreach (TrackedOverride entry in tracked)
            {
                if (entry.cameraOverride != null)
                {
                    entry.cameraOverride.cameraParamsData.fov.value = entry.originalFov;
                }
            }

            tracked.Clear();
            activeState = null;
            if (driverObject)
            {
                Object.Destroy(driverObject);
            }

            driverObject = null;
        }

        public override void OnConfigChanged(BepInEx.Configuration.ConfigEntryBase changedSetting)
        {
            // Only changes to a scope's own level entries reset that scope. Other settings, such
            // as transition time, are read live each frame.
            if (Contains(PluginConfig.DefaultLevelEnabled, changedSetting) || Contains(PluginConfig.DefaultLevel, changedSetting))
            {
                ResetScope(Scope.Default);
            }
            else if (Contains(PluginConfig.AlternateLevelEnabled, changedSetting) || Contains(PluginConfig.AlternateLevel, changedSetting))
            {
                ResetScope(Scope.Alternate);
            }
        }

        // Only an override that this call started is changed
        private void BaseScopeState_StartScopeParamsOverride(On.EntityStates.Railgunner.Scope.BaseScopeState.orig_StartScopeParamsOverride orig, BaseScopeState self, float transitionDuration)
        {
            // This is read before orig runs, because afterwards the handle is valid whether or not
            // a new override was started.
            bool overrideWasActive = self.cameraParamsOverrideHandle.isValid;

            orig(self, transitionDuration);

            if (overrideWasActive)
            {
                return;
            }

            // Only the local, player-controlled authority is changed, so other players' and AI
            // scopes keep vanilla zoom.
            if (!self.isAuthority || !self.characterBody || !self.characterBody.isPlayerControlled)
            {
                return;
            }

            Scope? scope = GetScope(self);
            CameraTargetParams.CameraParamsOverrideHandle handle = self.cameraParamsOverrideHandle;
            if (scope == null || !handle.isValid || !self.cameraTargetParams)
            {
                return;
            }

            List<float> levels = GetLevels(scope.Value);
            if (levels.Count == 0)
            {
                // With every level disabled the override is left untouched, which gives vanilla
                // zoom.
                return;
            }

            ScopeZoom zoom = zooms[(int)scope.Value];
            // A wind-up state, or the first use of this scope since launch, jumps to the
            // remembered level (the middle one if none) without easing. Any other state keeps the
            // current, possibly still easing, value.
            if (self is BaseWindUp || !zoom.HasValue)
            {
                zoom.SnapTo(levels[GetIndex(zoom, levels)]);
            }

            // Only an active state takes scroll input, and HandleScroll reads these two fields.
            if (self is BaseActive active)
            {
                activeState = active;
                activeScope = scope.Value;
            }

            CameraTargetParams.CameraParamsOverride target = handle.target;
            tracked.Add(new TrackedOverride
            {
                cameraOverride = target,
                targetParams = self.cameraTargetParams,
                scope = scope.Value,
                originalFov = target.cameraParamsData.fov.value
            });
            // The FOV is also set here, so the override has the zoomed value from the start,
            // before the driver's next tick.
            target.cameraParamsData.fov.value = CalculateOverrideFov(self.cameraTargetParams, zoom.Current);
        }

        private void BaseActive_OnExit(On.EntityStates.Railgunner.Scope.BaseActive.orig_OnExit orig, BaseActive self)
        {
            orig(self);

            // The field is cleared only if it still points at this state, so a newer active state
            // is kept when an older one exits.
            if (activeState == self)
            {
                activeState = null;
            }
        }

        /// <summary>
        /// The override FOV whose half-angle tangent is the unscoped one's divided by the magnification,
        /// with the sprint FOV scale, <see cref="sprintFovMultiplier"/>, divided back out.
        /// </summary>
        private float CalculateOverrideFov(CameraTargetParams targetParams, float magnification)
        {
            // A magnification below 1 would widen the view, so it is raised to 1, which returns
            // the unscoped FOV.
            magnification = Mathf.Max(magnification, 1f);
            // The magnification applies to the FOV the scene camera shows, which is the params FOV
            // times the sprint multiplier. Dividing the multiplier back out afterwards keeps the
            // result in params terms.
            float halfFov = CameraFov.GetUnscopedFov(targetParams) * sprintFovMultiplier * 0.5f * Mathf.Deg2Rad;

            // For example, 60° at 2x gives 2·atan(tan 30°/2) ≈ 32.2°.
            float newFov = 2f * Mathf.Atan(Mathf.Tan(halfFov) / magnification) * Mathf.Rad2Deg;

            // Example: unscoped 60, multiplier 1.3, magnification 2 gives a visible 78°,
            // half-angle tangent tan 39° ≈ 0.81, halved to ≈ 0.405, which is about 44.1° in full.
            // Dividing by 1.3 gives about 33.9°.
            return newFov / sprintFovMultiplier;
        }

        /// <summary>The scope's zoom levels from its config, in ascending order.</summary>
        private List<float> GetLevels(Scope scope)
        {
            ScopeZoom zoom = zooms[(int)scope];
            // The list is cached on the ScopeZoom and rebuilt only after ResetScope sets it back
            // to null.
            return zoom.levels ?? (zoom.levels = scope == Scope.Default
                ? BuildLevels(PluginConfig.DefaultLevelEnabled, PluginConfig.DefaultLevel)
                : BuildLevels(PluginConfig.AlternateLevelEnabled, PluginConfig.AlternateLevel));
        }

        /// <summary>The enabled zoom levels, clamped and rounded to two decimals.</summary>
        private static List<float> BuildLevels(BepInEx.Configuration.ConfigEntry<bool>[] enabled, BepInEx.Configuration.ConfigEntry<float>[] values)
        {
            List<float> levels = new List<float>();

            for (int i = 0; i < enabled.Length; i++)
            {
                if (!enabled[i].Value)
                {
                    continue;
                }

                // Values are clamped again here because they are read straight from the entries.
                // Rounding keeps two decimals, for example 3.14159 becomes 3.14.
                float value = Mathf.Clamp(values[i].Value, PluginConfig.MinZoom, PluginConfig.MaxZoom);
                value = Mathf.Round(value * 100f) / 100f;

                // Duplicated levels in a config file would just add useless stops
                if (!levels.Exists(existing => Mathf.Abs(existing - value) < 0.001f))
                {
                    levels.Add(value);
                }
            }

            // Sorting after filtering makes the levels ascending whatever order they were
            // configured in, for example 8, 2, 4 becomes 2, 4, 8.
            levels.Sort();
            return levels;
        }

        private static int GetIndex(ScopeZoom zoom, List<float> levels)
        {
            // An unset (−1) or stale index falls back to Count / 2. Three levels give index 1, and
            // two levels give index 1, the upper one. Callers check for an empty list before using
            // the result.
            if (zoom.index < 0 || zoom.index >= levels.Count)
            {
                zoom.index = levels.Count / 2;
            }

            return zoom.index;
        }

        /// <summary>Re-reads a scope's config and goes back to its middle level, easing there if the scope is in use.</summary>
        private void ResetScope(Scope scope)
        {
            ScopeZoom zoom = zooms[(int)scope];
            zoom.levels = null;
            zoom.index = -1;

            List<float> levels = GetLevels(scope);
            // Easing happens only while an override for this scope is still tracked. Otherwise
            // GetIndex has already set the middle level for the next scope-in.
            if (levels.Count > 0 && tracked.Exists(t => t.scope == scope))
            {
                zoom.EaseTo(levels[GetIndex(zoom, levels)]);
            }
        }

        private static Scope? GetScope(BaseScopeState state)
        {
            // Heavy scope states map to the default scope and light scope states to the alternate
            // one. Any other scope state gives null and is ignored by the hook.
            if (state is WindUpScopeHeavy || state is ActiveScopeHeavy || state is WindDownScopeHeavy)
            {
                return Scope.Default;
            }
            if (state is WindUpScopeLight || state is ActiveScopeLight || state is WindDownScopeLight)
            {
                return Scope.Alternate;
            }

            return null;
        }

        private static bool Contains<T>(T[] entries, BepInEx.Configuration.ConfigEntryBase setting) where T : BepInEx.Configuration.ConfigEntryBase
        {
            foreach (T entry in entries)
            {
                // This is a reference comparison, so the changed setting must be the same entry
                // object held in the array.
                if (entry == setting)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// One ScopeZoom for each Scope value, indexed by casting the enum to int.
        /// </summary>
        private readonly ScopeZoom[] zooms = { new ScopeZoom(), new ScopeZoom() };
        private readonly List<TrackedOverride> tracked = new List<TrackedOverride>();
        /// <summary>
        /// Starts at 1, meaning no sprint scaling, until the driver measures a Railgunner camera.
        /// </summary>
        private float sprintFovMultiplier = 1f;
    }
}
