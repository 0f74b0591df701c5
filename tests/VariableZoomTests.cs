/*
 * Drives a Railgunner body through the scope entity states and reads the FOV each state overrides,
 * to check how zoom levels are built from the settings and stepped with the wheel. The constructor
 * starts the plug-in and spawns a body. Enter swaps the body's scope state, Scroll sends a wheel
 * notch and RunFrames advances the easing between levels. Wind-up picks the middle of the sorted
 * level list, and each notch moves one level and stops at the ends. The FOVs asserted are the ones
 * listed on the class.
 */
using EntityStates.Railgunner.Scope;
using Example;
using RoR2;
using UnityEngine;
using Xunit;

namespace RailgunnerTweaks.Tests
{
    /// <summary>A 60 degree Railgunner body's scope FOVs: 2x is 32.20, 3x 21.79, 4x 16.43, 5x 13.17, 8x 8.26, 10x 6.61.</summary>
    public class VariableZoomTests : PluginTest
    {
        private readonly EntityStateMachine railgunner;

        public VariableZoomTests()
        {
            Start();
            railgunner = Host.CreateBody("RailgunnerBody(Clone)");
        }

        private T Enter<T>(T state) where T : BaseScopeState
        {
            return Host.Enter(railgunner, state);
        }

        private ActiveScopeHeavy ScopeIn()
        {
            Enter(new WindUpScopeHeavy());
            return Enter(new ActiveScopeHeavy());
        }

        [Fact]
        public void WindUpTakesTheMiddleLevelAndANotchUpEasesInLogSpaceTo8x()
        {
            Assert.Equal(16.43, Host.OverrideFov(Enter(new WindUpScopeHeavy())), 0.01);
            ActiveScopeHeavy active = Enter(new ActiveScopeHeavy());

            Host.Scroll(1f);
            Host.RunFrames(2);
            // Halfway through the move, the FOV is the geometric mean of the two ends, √(16.43 ×
            // 8.26) ≈ 11.66, not the plain average of 12.35.
            Assert.Equal(11.66, Host.OverrideFov(active), 0.01);
            Host.RunFrames(2);
            Assert.Equal(8.26, Host.OverrideFov(active), 0.01);
        }

        [Fact]
        public void LevelsAreClampedSortedAndSkipDuplicatesAndDisabledOnes()
        {
            // Default levels 10 (from 12), 8 and 8: two levels, so the middle one is the higher, 10x.
            PluginConfig.DefaultLevel[0].Value = 12f;
            PluginConfig.DefaultLevel[1].Value = 8f;
            Assert.Equal(6.61, Host.OverrideFov(Enter(new WindUpScopeHeavy())), 0.01);

            PluginConfig.AlternateLevelEnabled[1].Value = false;
            // Turning off the alternate scope's second level, its 3x, leaves two levels, so
            // wind-up takes the higher one, 5x.
            Assert.Equal(13.17, Host.OverrideFov(Enter(new WindUpScopeLight())), 0.01);
        }

        [Fact]
        public void ScrollStopsAtTheEndsAndInvertScrollTurnsItAround()
        {
            ActiveScopeHeavy active = ScopeIn();

            Host.Scroll(1f);
            Host.Scroll(1f);
            Host.RunFrames(4);
            // The second notch up finds no level past 8x and is dropped.
            Assert.Equal(8.26, Host.OverrideFov(active), 0.01);

            Host.Scroll(-1f);
            Host.Scroll(-1f);
            Host.Scroll(-1f);
            Host.RunFrames(4);
            // From 8x, three notches down pass 4x and reach 2x; the third notch is dropped at the
            // bottom.
            Assert.Equal(32.20, Host.OverrideFov(active), 0.01);

            PluginConfig.InvertScroll.Value = true;
            Host.Scroll(-1f);
            Host.RunFrames(4);
            // With the scroll inverted, a notch down zooms in one level, from 2x to 4x.
            Assert.Equal(16.43, Host.OverrideFov(active), 0.01);
        }

        [Fact]
        public void EachScopeHasItsOwnLevelsAndAllOffKeepsTheVanillaFov()
        {
            Assert.Equal(21.79, Host.OverrideFov(Enter(new WindUpScopeLight())), 0.01);

            foreach (BepInEx.Configuration.ConfigEntry<bool> enabled in PluginConfig.DefaultLevelEnabled)
            {
                enabled.Value = false;
            }

            WindUpScopeHeavy windUp = Enter(new WindUpScopeHeavy());
            Host.RunFrames(1);
            Assert.Equal(Host.VanillaScopeFov, Host.OverrideFov(windUp), 0.01);
        }

        [Fact]
        public void SettingsChangedWhileScopedEaseToTheNewLevelOrRestoreVanilla()
        {
            ActiveScopeHeavy active = ScopeIn();

            PluginConfig.DefaultLevel[1].Value = 5f;
            Host.RunFrames(4);
            Assert.Equal(13.17, Host.OverrideFov(active), 0.01);

            PluginConfig.EnableVariableZoom.Value = false;
            // Turning the feature off restores the vanilla FOV without any frame being run.
            Assert.Equal(Host.VanillaScopeFov, Host.OverrideFov(active), 0.01);
            Assert.Contains("Variable zoom: disabled", Log);
        }

        [Fact]
        public void OnlyTheLocalPlayersActiveScopeFollowsTheWheel()
        {
            ScopeIn();
            WindDownScopeHeavy windDown = Enter(new WindDownScopeHeavy());
            Host.Scroll(1f);
            Host.RunFrames(4);
            // Wind-down ignores the wheel and keeps the level it was left at.
            Assert.Equal(16.43, Host.OverrideFov(windDown), 0.01);

            foreach (EntityStateMachine other in new[] { Host.CreateBody("RailgunnerBody(Clone)", playerControlled: false), Host.CreateBody("RailgunnerBody(Clone)", authority: false) })
            {
                // A body that is not player-controlled and one without authority both keep the
                // vanilla FOV.
                Assert.Equal(Host.VanillaScopeFov, Host.OverrideFov(Host.Enter(other, new WindUpScopeHeavy())), 0.01);
            }
        }

        [Fact]
        public void TheZoomFollowsTheCamerasSprintFovRatio()
        {
            ActiveScopeHeavy active = ScopeIn();
            GameObject rigObject = new GameObject("CameraRig");
            CameraRigController rig = rigObject.AddComponent<CameraRigController>();
            rig.targetBody = railgunner.GetComponent<CharacterBody>();
            rig.sceneCam = rigObject.AddComponent<Camera>();
            CameraTargetParams targetParams = railgunner.GetComponent<CameraTargetParams>();

            for (int i = 0; i < 40; i++)
            {
                // Each frame, the scene camera is set 1.3 times wider than the body's camera
                // params, as when sprinting. After 40 frames the scoped FOV settles at 17.61
                // instead of the 16.43 of 4x alone.
                rig.sceneCam.fieldOfView = 1.3f * targetParams.currentCameraParamsData.fov.value;
                Host.RunFrames(1);
            }

            Object.Destroy(rigObject);
            Assert.Equal(17.61, Host.OverrideFov(active), 0.01);
        }
    }
}
