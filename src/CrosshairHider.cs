/*
 * Hooks the game's crosshair controller so that, whenever a crosshair awakes, Railgunner's
 * crosshairs have their flavor elements hidden, and the heavy scope also has the outline inside
 * its Available group hidden. Elements are hidden by a CanvasGroup set to full transparency. The
 * hook is attached only while at least one of the two hide settings is on. The settings are read
 * inside Awake, so a change affects only crosshairs created afterwards. Any exception from the
 * child lookups is logged and not propagated.
 */
using RoR2.UI;
using UnityEngine;

namespace RailgunnerTweaks
{
    /// <summary>Hides the decorative frame and status text around Railgunner's crosshair.</summary>
    internal class CrosshairHider : Feature
    {
        private const string NormalCrosshairName = "RailgunnerCrosshair";
        private const string ScopeCrosshairName = "RailgunnerScopeCrosshair";
        private const string HeavyScopeCrosshairName = "RailgunnerScopeCrosshairHeavy";
        private const string FlavorReady = "Flavor, Ready";
        private const string FlavorUnknown = "Flavor, Unknown";
        private const string ScopeAvailable = "Available";
        private const string ScopeOutline = "Outline";

        public override string Name => "Crosshair hiding";

        protected override bool ShouldBeHooked => PluginConfig.HideCrosshairFlavor.Value || PluginConfig.HideDefaultScopeFrame.Value;

        protected override void Hook()
        {
            On.RoR2.UI.CrosshairController.Awake += CrosshairController_Awake;
        }

        protected override void Unhook()
        {
            On.RoR2.UI.CrosshairController.Awake -= CrosshairController_Awake;
        }

        /// <summary>
        /// The original Awake runs before any changes, so vanilla setup still happens even if Apply
        /// throws.
        /// </summary>
        private static void CrosshairController_Awake(On.RoR2.UI.CrosshairController.orig_Awake orig, CrosshairController self)
        {
            orig(self);

            try
            {
                Apply(self.transform);
            }
            catch (System.Exception e)
            {
                // Crosshair internals are undocumented, and an exception would escape into the game's call-stack
                Log.Error($"Failed to modify crosshair '{self.name}': {e}");
            }
        }

        private static void Apply(Transform crosshair)
        {
            string name = crosshair.name;
            // Matching is by name prefix, so instance names with a suffix such as "(Clone)" still
            // match. The heavy scope's name also begins with the scope prefix, so it passes this
            // check too.
            if (!name.StartsWith(NormalCrosshairName) && !name.StartsWith(ScopeCrosshairName))
            {
                return;
            }

            if (PluginConfig.HideCrosshairFlavor.Value)
            {
                // The true argument includes inactive children (and the root itself), so flavor
                // elements that are currently switched off are also hidden and stay hidden when
                // later activated.
                foreach (Transform transform in crosshair.GetComponentsInChildren<Transform>(true))
                {
                    if (transform.name == FlavorReady || transform.name == FlavorUnknown)
                    {
                        Hide(transform);
                    }
                }
            }

            if (PluginConfig.HideDefaultScopeFrame.Value && name.StartsWith(HeavyScopeCrosshairName))
            {
                // Only the heavy scope's crosshair has the Available/Outline group
                Transform available = crosshair.Find(ScopeAvailable);
                if (available)
                {
                    // Enumerating a Transform yields only its direct children, so only Outline
                    // objects directly under Available are hidden.
                    foreach (Transform transform in available)
                    {
                        if (transform.name == ScopeOutline)
                        {
                            Hide(transform);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A CanvasGroup with alpha 0 hides the element without disabling it.
        /// </summary>
        private static void Hide(Transform target)
        {
            // An existing CanvasGroup is reused rather than adding a second one. Alpha 0 on a
            // group also hides every descendant of the target.
            CanvasGroup canvasGroup = target.GetComponent<CanvasGroup>();
            if (!canvasGroup)
            {
                canvasGroup = target.gameObject.AddComponent<CanvasGroup>();
            }

            canvasGroup.alpha = 0f;
            // Turning off interaction and raycast blocking keeps the invisible element from
            // catching pointer input.
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
    }
}
