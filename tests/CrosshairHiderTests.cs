/*
 * Builds crosshairs by name through the host and checks which of their child parts the plug-in
 * hides with a CanvasGroup. Each test's constructor starts the plug-in before Hidden is called, so
 * the crosshair hook is already in place. Hidden asserts that every CanvasGroup it finds is fully
 * hidden and returns their names. The tests vary the crosshair name and the two hiding settings to
 * see which parts come back.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

namespace RailgunnerTweaks.Tests
{
    public class CrosshairHiderTests : PluginTest
    {
        private const string HeavyScope = "RailgunnerScopeCrosshairHeavy(Clone)";

        public CrosshairHiderTests()
        {
            Start();
        }

        /// <summary>The parts of a new crosshair that carry a CanvasGroup, each checked to be hidden and to take no input.</summary>
        private static string Hidden(string crosshairName, System.Action<GameObject> beforeAwake = null)
        {
            List<string> hidden = new List<string>();
            foreach (CanvasGroup group in Host.CreateCrosshair(crosshairName, beforeAwake).transform.GetComponentsInChildren<CanvasGroup>(true))
            {
                // A group that is visible at all, interactable or blocking raycasts fails here,
                // with the group's name as the message so the failing part is named.
                Assert.False(group.alpha != 0f || group.interactable || group.blocksRaycasts, group.name);
                hidden.Add(group.name);
            }

            // Names are joined in the order GetComponentsInChildren returns them, so a crosshair
            // with no CanvasGroup gives the empty string, as SimpleDotCrosshair does below.
            return string.Join("|", hidden);
        }

        [Fact]
        public void HeavyScopeCrosshairHidesItsFlavorAndOutline()
        {
            Assert.Equal("Flavor, Ready|Flavor, Unknown|Outline", Hidden(HeavyScope));
        }

        [Fact]
        public void OnlyRailgunnerCrosshairsAreChangedAndOnlyTheHeavyScopeLosesItsOutline()
        {
            Assert.Equal("Flavor, Ready|Flavor, Unknown", Hidden("RailgunnerScopeCrosshair(Clone)"));
            Assert.Equal("Flavor, Ready|Flavor, Unknown", Hidden("RailgunnerCrosshair(Clone)"));
            Assert.Equal("", Hidden("SimpleDotCrosshair(Clone)"));
        }

        [Fact]
        public void EachSettingHidesItsOwnPartsAndBothOffUnhook()
        {
            PluginConfig.HideDefaultScopeFrame.Value = false;
            Assert.Equal("Flavor, Ready|Flavor, Unknown", Hidden(HeavyScope));

            PluginConfig.HideDefaultScopeFrame.Value = true;
            PluginConfig.HideCrosshairFlavor.Value = false;
            Assert.Equal("Outline", Hidden(HeavyScope));

            // Flavor is already off, so turning the frame off too leaves both settings off, which
            // is the case that logs the disabled message and changes no part.
            PluginConfig.HideDefaultScopeFrame.Value = false;
            Assert.Contains("Crosshair hiding: disabled", Log);
            Assert.Equal("", Hidden(HeavyScope));
        }

        [Fact]
        public void ACanvasGroupAlreadyThereIsReused()
        {
            string hidden = Hidden(HeavyScope, crosshair => crosshair.transform.Find("Flavor, Ready").gameObject.AddComponent<CanvasGroup>());

            // Each name appears once, so no second CanvasGroup was added beside the one put on
            // "Flavor, Ready" before Awake; a second one would list that name twice.
            Assert.Equal("Flavor, Ready|Flavor, Unknown|Outline", hidden);
        }
    }
}
