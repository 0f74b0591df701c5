/*
 * Per-frame work of variable zoom, called from the driver's Update. It first refreshes the
 * smoothed sprint FOV multiplier, then applies mouse-wheel steps to the active scope, then
 * rewrites the FOV of every tracked override. With this order, the FOVs written each frame use the
 * newest multiplier and any level just chosen by scrolling.
 */
using System.Collections.Generic;
using EntityStates.Railgunner.Scope;
using RoR2;
using UnityEngine;

namespace RailgunnerTweaks
{
    internal partial class VariableZoom
    {
        /// <summary>
        /// Runs once per frame from the driver.
        /// </summary>
        private void Tick()
        {
            UpdateSprintFovMultiplier();
            HandleScroll();
            UpdateTrackedOverrides();
        }

        private void HandleScroll()
        {
            if (activeState == null)
            {
                return;
            }

            // A state whose outer state machine no longer exists is dropped, so scrolling stops
            // applying to it.
            if (!activeState.outer)
            {
                activeState = null;
                return;
            }

            float scroll = Input.mouseScrollDelta.y;
            if (scroll == 0f)
            {
                return;
            }

            // Scrolling up moves to a higher zoom level
            int direction = scroll > 0f ? 1 : -1;
            if (PluginConfig.InvertScroll.Value)
            {
                direction = -direction;
            }

            ScopeZoom zoom = zooms[(int)activeScope];
            List<float> levels = GetLevels(activeScope);
            // With fewer than two enabled levels there is nowhere to step, so scrolling does
            // nothing.
            if (levels.Count < 2)
            {
                return;
            }

            int current = GetIndex(zoom, levels);
            // The index stops at the ends instead of wrapping. For example, with three levels at
            // index 2, scrolling up gives next 2, which equals current, so nothing changes.
            int next = Mathf.Clamp(current + direction, 0, levels.Count - 1);
            if (next == current)
            {
                return;
            }

            zoom.index = next;
            zoom.EaseTo(levels[next]);
        }

        private void UpdateTrackedOverrides()
        {
            float time = Time.time;
            // Iterating backwards lets RemoveAt drop entries without skipping the one after.
            for (int i = tracked.Count - 1; i >= 0; i--)
            {
                TrackedOverride entry = tracked[i];
                if (!entry.targetParams || entry.cameraOverride == null || entry.cameraOverride.exitEndTime <= time)
                {
                    // The override has ended
                    tracked.RemoveAt(i);
                    continue;
                }

                List<float> levels = GetLevels(entry.scope);
                // If every level of the scope is disabled, the vanilla FOV saved when tracking
                // began is written back. Otherwise the FOV follows the scope's current, possibly
                // easing, magnification.
                entry.cameraOverride.cameraParamsData.fov.value = levels.Count == 0
                    ? entry.originalFov
                    : CalculateOverrideFov(entry.targetParams, zooms[(int)entry.scope].Current);
            }
        }

        /// <summary>
        /// Follows the ratio of the scene camera's FOV to the body's current camera params FOV, smoothed over time,
        /// so that FOV changes such as sprinting are taken into account.
        /// </summary>
        private void UpdateSprintFovMultiplier()
        {
            foreach (CameraRigController controller in CameraRigController.readOnlyInstancesList)
            {
                CharacterBody body = controller ? controller.targetBody : null;
                if (!body || !controller.sceneCam || !body.name.StartsWith(RailgunnerBodyName))
                {
                    continue;
                }

                CameraTargetParams targetParams = body.GetComponent<CameraTargetParams>();
                if (!targetParams)
                {
                    continue;
                }

                float fov = targetParams.currentCameraParamsData.fov.value;
                if (fov < 1f)
                {
                    continue;
                }

                // The ratio is clamped to 0.5–3 and smoothed exponentially with a 0.05 s time
                // constant. For example, at 60 fps the blend is 1 − e^(−0.333) ≈ 0.28 of the
                // remaining gap per frame.
                float multiplier = Mathf.Clamp(controller.sceneCam.fieldOfView / fov, 0.5f, 3f);
                float blend = 1f - Mathf.Exp(-Time.deltaTime / 0.05f);
                sprintFovMultiplier = Mathf.Lerp(sprintFovMultiplier, multiplier, blend);
                // Only the first camera that targets a Railgunner body is used.
                break;
            }
        }
    }
}
