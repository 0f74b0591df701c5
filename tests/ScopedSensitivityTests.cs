/*
 * Checks whether look input from a scoped Railgunner camera is scaled through the Harmony postfix
 * on CameraModeBase.CollectLookInput, and by how much. ScopedCamera spawns a body, enters the
 * heavy scope's wind-up and runs frames so that its FOV is applied. AssertLookInput then feeds the
 * fixed input (10, 4) and compares each axis to two decimals. Zero monitor match alone scales the
 * input by about 0.913, the percent setting multiplies in, and bodies that are not scoped
 * Railgunners keep their raw input.
 */
using EntityStates.Railgunner.Scope;
using Example;
using HarmonyLib;
using RoR2;
using RoR2.CameraModes;
using UnityEngine;
using Xunit;

namespace RailgunnerTweaks.Tests
{
    public class ScopedSensitivityTests : PluginTest
    {
        private static readonly Vector2 Input = new Vector2(10f, 4f);

        public ScopedSensitivityTests()
        {
            Start();
        }

        /// <summary>The camera params of a body of this name, scoped in at the heavy scope's middle level, 4x.</summary>
        private static CameraTargetParams ScopedCamera(string bodyName, int frames = 1)
        {
            EntityStateMachine body = Host.CreateBody(bodyName);
            Host.Enter(body, new WindUpScopeHeavy());
            Host.RunFrames(frames);
            return body.GetComponent<CameraTargetParams>();
        }

        private static void AssertLookInput(float x, float y, CameraTargetParams camera)
        {
            Vector2 lookInput = Host.CollectLookInput(camera, Input);
            Assert.Equal(x, lookInput.x, 0.01);
            Assert.Equal(y, lookInput.y, 0.01);
        }

        [Fact]
        public void ScopedLookInputIsScaledByZeroMonitorMatch()
        {
            // 10 × 0.913 = 9.13 and 4 × 0.913 = 3.65.
            AssertLookInput(9.13f, 3.65f, ScopedCamera("RailgunnerBody(Clone)"));
        }

        [Fact]
        public void UnscopedOtherBodiesAndUnsetFovsAreLeftAlone()
        {
            // At 50 percent, any input scaled at all would show.
            PluginConfig.ScopedSensitivityPercent.Value = 50;
            CameraTargetParams unscoped = Host.CreateBody("RailgunnerBody(Clone)").GetComponent<CameraTargetParams>();
            Host.RunFrames(1);
            AssertLookInput(10f, 4f, unscoped);
            AssertLookInput(10f, 4f, ScopedCamera("CommandoBody(Clone)"));
            // With no frames run, the scope's FOV is not yet set on the camera, so nothing is
            // scaled.
            AssertLookInput(10f, 4f, ScopedCamera("RailgunnerBody(Clone)", frames: 0));
        }

        [Fact]
        public void BothSettingsAtRestUnpatchAndEitherPatchesAgain()
        {
            CameraTargetParams camera = ScopedCamera("RailgunnerBody(Clone)");

            PluginConfig.ZeroMonitorMatch.Value = false;
            Assert.Contains("Scoped sensitivity: disabled", Log);
            // With matching off and the percent at its resting 100, the postfix is removed
            // outright instead of being left to scale by one.
            Assert.Empty(Harmony.GetPatchInfo(AccessTools.Method(typeof(CameraModeBase), nameof(CameraModeBase.CollectLookInput))).Postfixes);
            AssertLookInput(10f, 4f, camera);

            PluginConfig.ScopedSensitivityPercent.Value = 50;
            AssertLookInput(5f, 2f, camera);

            PluginConfig.ZeroMonitorMatch.Value = true;
            // The two factors multiply: 0.913 × 0.5 ≈ 0.457, which gives 4.57 and 1.83.
            AssertLookInput(4.57f, 1.83f, camera);
        }
    }
}
