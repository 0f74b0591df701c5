using BepInEx;
using BepInEx.Bootstrap;
using EntityStates.Railgunner.Scope;
using RailgunnerTweaks;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.CameraModes;
using RoR2.UI;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The part of BepInEx's chainloader and of the game that the plug-in needs: it loads the plug-in and makes the
    /// game's calls. The tests drive the plug-in through the same calls.
    /// </summary>
    public static class Host
    {
        public const string RiskOfOptionsGUID = "com.rune580.riskofoptions";

        /// <summary>Seconds per frame: four frames make the default ZoomTransitionTime of 0.1 s.</summary>
        public const float FrameTime = 0.025f;

        /// <summary>The vanilla FOV that the host gives each scope state: the heavy scope's 3.6x at 60 degrees.</summary>
        public const float VanillaScopeFov = 18.22f;

        /// <summary>Lists Risk of Options among the loaded plug-ins if asked, then creates the plug-in on a GameObject, as the chainloader does.</summary>
        public static RailgunnerTweaksPlugin StartPlugin(string configPath, bool withRiskOfOptions)
        {
            Paths.ConfigPath = configPath;
            Chainloader.PluginInfos.Remove(RiskOfOptionsGUID);
            if (withRiskOfOptions)
            {
                Chainloader.PluginInfos[RiskOfOptionsGUID] = new PluginInfo();
            }

            return new GameObject("BepInEx_Manager").AddComponent<RailgunnerTweaksPlugin>();
        }

        /// <summary>A body with a 60 degree FOV and the state machine that runs its scope states.</summary>
        public static EntityStateMachine CreateBody(string name, bool playerControlled = true, bool authority = true)
        {
            GameObject body = new GameObject(name);
            body.AddComponent<CharacterBody>().isPlayerControlled = playerControlled;
            body.AddComponent<CameraTargetParams>().cameraParams = new CharacterCameraParams { data = CharacterCameraParamsData.basic };
            EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
            machine.hasAuthority = authority;
            return machine;
        }

        /// <summary>Gives the scope state its vanilla FOV and enters it, leaving the machine's current state.</summary>
        public static T Enter<T>(EntityStateMachine machine, T state) where T : BaseScopeState
        {
            state.scopeFov = VanillaScopeFov;
            machine.SetState(state);
            return state;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour.RunFrame(FrameTime);
            }
        }

        /// <summary>One frame with the mouse wheel moved by the given notches, up if positive.</summary>
        public static void Scroll(float notches)
        {
            Input.mouseScrollDelta = new Vector2(0f, notches);
            RunFrames(1);
        }

        public static float OverrideFov(BaseScopeState state)
        {
            return state.cameraParamsOverrideHandle.target.cameraParamsData.fov.value;
        }

        /// <summary>The look input that a camera mode hands on for one frame, the previous frame's FOV being the current one.</summary>
        public static Vector2 CollectLookInput(CameraTargetParams targetParams, Vector2 rawLookInput)
        {
            CameraModeBase.CameraModeContext context = default;
            context.targetInfo.targetParams = targetParams;
            context.cameraInfo.previousCameraState.fov = targetParams.currentCameraParamsData.fov.value;
            new CameraModeBase { rawLookInput = rawLookInput }.CollectLookInput(in context, out CameraModeBase.CollectLookInputResult result);
            return result.lookInput;
        }

        /// <summary>
        /// A crosshair with the parts of Railgunner's, "Flavor, Unknown" a level down, created as the game instantiates it:
        /// the parts exist before CrosshairController.Awake runs. The callback may change a part first.
        /// </summary>
        public static GameObject CreateCrosshair(string name, System.Action<GameObject> beforeAwake = null)
        {
            GameObject crosshair = new GameObject(name);
            AddChild(crosshair.transform, "Flavor, Ready");
            AddChild(AddChild(crosshair.transform, "Frame"), "Flavor, Unknown");
            AddChild(AddChild(crosshair.transform, "Available"), "Outline");
            beforeAwake?.Invoke(crosshair);
            crosshair.AddComponent<CrosshairController>();
            return crosshair;
        }

        private static Transform AddChild(Transform parent, string name)
        {
            Transform child = new GameObject(name).transform;
            child.SetParent(parent);
            return child;
        }

        /// <summary>The option on Risk of Options' page for the setting of this key.</summary>
        public static T FindOption<T>(string key) where T : BaseOption
        {
            return (T)ModSettingsManager.options.Find(option => option.Entry.Key == key);
        }
    }
}
