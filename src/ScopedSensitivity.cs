/*
 * Applies a Harmony postfix to the camera's look-input collection that scales mouse input while
 * the camera targets a Railgunner body whose FOV is below its unscoped FOV, which is what scoping
 * in produces. The patch is applied only while the settings differ from neutral. It is removed by
 * unpatching just this postfix. The factor is the configured percentage, optionally multiplied by
 * a focal-length term computed from the previous frame's FOV.
 */
using System.Reflection;
using HarmonyLib;
using RoR2;
using RoR2.CameraModes;
using UnityEngine;

namespace RailgunnerTweaks
{
    /// <summary>
    /// Scales look sensitivity while scoped, by a configured percentage and optionally with 0% monitor match.
    /// 0% monitor match is focal-length scaling, so equal mouse movement covers equal amounts of view at any zoom level.
    /// </summary>
    internal class ScopedSensitivity : Feature
    {
        private const string RailgunnerBodyName = "RailgunnerBody";

        private Harmony harmony;

        public override string Name => "Scoped sensitivity";

        protected override bool ShouldBeHooked => PluginConfig.ZeroMonitorMatch.Value || PluginConfig.ScopedSensitivityPercent.Value != 100;

        protected override void Hook()
        {
            // A single Harmony instance is created lazily and reused across enable and disable
            // cycles.
            harmony ??= new Harmony($"{RailgunnerTweaksPlugin.PluginGUID}.{nameof(ScopedSensitivity)}");
            harmony.Patch(
                CollectLookInput,
                postfix: new HarmonyMethod(PostfixMethod));
        }

        protected override void Unhook()
        {
            harmony?.Unpatch(CollectLookInput, PostfixMethod);
        }

        private static void CollectLookInput_Postfix(ref CameraModeBase.CameraModeContext context, ref CameraModeBase.CollectLookInputResult result)
        {
            CameraTargetParams targetParams = context.targetInfo.targetParams;
            if (!targetParams || !targetParams.name.StartsWith(RailgunnerBodyName))
            {
                return;
            }

            float previousFov = context.cameraInfo.previousCameraState.fov;
            float currentFov = targetParams.currentCameraParamsData.fov.value;
            float unscopedFov = CameraFov.GetUnscopedFov(targetParams);

            // Degenerate FOVs below 1 degree are skipped, as is any FOV within 0.01 degree of
            // unscoped, so unscoped aiming is never scaled.
            if (currentFov < 1f || previousFov < 1f || currentFov >= unscopedFov - 0.01f)
            {
                return;
            }

            float sensitivity = PluginConfig.ScopedSensitivityPercent.Value / 100f;
            if (PluginConfig.ZeroMonitorMatch.Value)
            {
                // 0% monitor match: scale by the ratio of the half-FOV tangents, scoped against unscoped
                float previousUnscopedFov = previousFov * unscopedFov / currentFov;
                float fovTangentRatio = Mathf.Tan(previousFov * 0.5f * Mathf.Deg2Rad) / Mathf.Tan(previousUnscopedFov * 0.5f * Mathf.Deg2Rad);
                // Example: previous 30, current 30, unscoped 60 gives previousUnscoped 60 and a
                // ratio of tan 15° / tan 30° ≈ 0.268 / 0.577 ≈ 0.464. Multiplied by 60 / 30 this
                // gives about 0.93, so at 100 percent the scoped look input is about 0.93 of its
                // raw value.
                sensitivity *= previousUnscopedFov / previousFov * fovTangentRatio;
            }

            result.lookInput *= sensitivity;
        }

        private static readonly MethodInfo CollectLookInput = AccessTools.Method(typeof(CameraModeBase), nameof(CameraModeBase.CollectLookInput));
        private static readonly MethodInfo PostfixMethod = AccessTools.Method(typeof(ScopedSensitivity), nameof(CollectLookInput_Postfix));
    }
}
