// Stand-in for the game: only the types and members that the plug-in and the example host call, as plain as runs.
// Numbers such as FOVs and look input come from the host; the game's own values and networking are not rebuilt.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
    public struct BlendableFloat
    {
        public float value;
        public float alpha;
    }

    public struct CharacterCameraParamsData
    {
        public BlendableFloat fov;

        public static readonly CharacterCameraParamsData basic = new CharacterCameraParamsData
        {
            fov = new BlendableFloat { value = 60f, alpha = 1f }
        };

        /// <summary>Moves each field of dest that src sets (alpha above 0) toward src by alpha times src's own alpha.</summary>
        public static void Blend(ref CharacterCameraParamsData src, ref CharacterCameraParamsData dest, float alpha)
        {
            if (src.fov.alpha > 0f)
            {
                dest.fov.value = Mathf.Lerp(dest.fov.value, src.fov.value, alpha * src.fov.alpha);
            }
        }
    }

    public class CharacterCameraParams : Object
    {
        public CharacterCameraParamsData data;
    }

    public struct CameraState
    {
        public float fov;
    }

    public class CharacterBody : MonoBehaviour
    {
        public bool isPlayerControlled;
    }

    public class CameraTargetParams : MonoBehaviour
    {
        private readonly List<CameraParamsOverride> overrides = new List<CameraParamsOverride>();

        /// <summary>The body's own camera params.</summary>
        public CharacterCameraParams cameraParams;

        public CharacterCameraParamsData currentCameraParamsData;

        public class CameraParamsOverride
        {
            public CharacterCameraParamsData cameraParamsData;

            /// <summary>+infinity while the override is live; once removed, when its exit ends.</summary>
            public float exitEndTime = float.PositiveInfinity;
        }

        public struct CameraParamsOverrideHandle
        {
            public CameraParamsOverride target;

            public bool isValid => target != null;
        }

        public CameraParamsOverrideHandle AddParamsOverride(CharacterCameraParamsData data, float transitionDuration)
        {
            // transitionDuration is ignored here: the override takes full effect at the next
            // Update, whereas the game blends it in over that time.
            CameraParamsOverride added = new CameraParamsOverride { cameraParamsData = data };
            overrides.Add(added);
            return new CameraParamsOverrideHandle { target = added };
        }

        public void RemoveParamsOverride(CameraParamsOverrideHandle handle, float transitionDuration)
        {
            // Once exitEndTime is set, the next Update no longer picks this override, so the FOV
            // snaps back at once, while the game blends the override out over transitionDuration.
            handle.target.exitEndTime = Time.time + transitionDuration;
        }

        /// <summary>The newest live override's FOV, else the body's.</summary>
        private void Update()
        {
            overrides.RemoveAll(o => o.exitEndTime <= Time.time);
            // The newest live override replaces the body's params outright, and Blend and the
            // alpha values play no part; the game instead blends the overrides onto the body's
            // params one by one, each weighted by its alpha.
            CameraParamsOverride newest = overrides.FindLast(o => float.IsPositiveInfinity(o.exitEndTime));
            currentCameraParamsData = newest != null ? newest.cameraParamsData : cameraParams.data;
        }
    }

    public class CameraRigController : MonoBehaviour
    {
        private static readonly List<CameraRigController> instances = new List<CameraRigController>();

        public CharacterBody targetBody;
        public Camera sceneCam;

        /// <summary>The rigs that are alive.</summary>
        public static IReadOnlyList<CameraRigController> readOnlyInstancesList
        {
            get
            {
                instances.RemoveAll(rig => !rig);
                return instances;
            }
        }

        private void Awake()
        {
            instances.Add(this);
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        /// <summary>Whether this client has authority over the machine's object; the host sets it.</summary>
        public bool hasAuthority;

        public global::EntityStates.EntityState state;

        /// <summary>Exits the current state, then enters the new one.</summary>
        public void SetState(global::EntityStates.EntityState newState)
        {
            state?.OnExit();
            state = newState;
            newState.outer = this;
            newState.OnEnter();
        }
    }
}

namespace RoR2.UI
{
    public class CrosshairController : MonoBehaviour
    {
        private void Awake()
        {
            global::On.RoR2.UI.CrosshairController.Chain(self => { })(this);
        }
    }
}

namespace RoR2.CameraModes
{
    public class CameraModeBase
    {
        /// <summary>The frame's raw look input, handed in by the host.</summary>
        public Vector2 rawLookInput;

        public struct CameraModeContext
        {
            public TargetInfo targetInfo;
            public CameraInfo cameraInfo;

            public struct TargetInfo
            {
                public CameraTargetParams targetParams;
            }

            public struct CameraInfo
            {
                public CameraState previousCameraState;
            }
        }

        public struct CollectLookInputResult
        {
            public Vector2 lookInput;
        }

        // Not inlined, so a Harmony patch on it is reached from every caller.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CollectLookInput(in CameraModeContext context, out CollectLookInputResult result)
        {
            result = new CollectLookInputResult { lookInput = rawLookInput };
        }
    }
}

namespace EntityStates
{
    public class EntityState
    {
        public RoR2.EntityStateMachine outer;

        public bool isAuthority => outer.hasAuthority;

        public RoR2.CharacterBody characterBody => outer.GetComponent<RoR2.CharacterBody>();

        public RoR2.CameraTargetParams cameraTargetParams => outer.GetComponent<RoR2.CameraTargetParams>();

        public virtual void OnEnter() { }

        public virtual void OnExit() { }
    }
}

namespace EntityStates.Railgunner.Scope
{
    public class BaseScopeState : EntityState
    {
        /// <summary>The scope's own (vanilla) FOV, given by the host.</summary>
        public float scopeFov;

        public RoR2.CameraTargetParams.CameraParamsOverrideHandle cameraParamsOverrideHandle;

        public override void OnEnter()
        {
            StartScopeParamsOverride(0f);
        }

        public override void OnExit()
        {
            if (cameraParamsOverrideHandle.isValid)
            {
                cameraTargetParams.RemoveParamsOverride(cameraParamsOverrideHandle, 0f);
                cameraParamsOverrideHandle = default;
            }
        }

        public void StartScopeParamsOverride(float transitionDuration)
        {
            global::On.EntityStates.Railgunner.Scope.BaseScopeState.Chain((self, duration) => self.StartOverride(duration))(this, transitionDuration);
        }

        private void StartOverride(float transitionDuration)
        {
            if (!cameraParamsOverrideHandle.isValid)
            {
                RoR2.CharacterCameraParamsData data = default;
                data.fov = new RoR2.BlendableFloat { value = scopeFov, alpha = 1f };
                cameraParamsOverrideHandle = cameraTargetParams.AddParamsOverride(data, transitionDuration);
            }
        }
    }

    public class BaseWindUp : BaseScopeState { }

    public class BaseActive : BaseScopeState
    {
        public override void OnExit()
        {
            global::On.EntityStates.Railgunner.Scope.BaseActive.Chain(self => base.OnExit())(this);
        }
    }

    public class WindUpScopeHeavy : BaseWindUp { }

    public class ActiveScopeHeavy : BaseActive { }

    public class WindDownScopeHeavy : BaseScopeState { }

    public class WindUpScopeLight : BaseWindUp { }

    public class ActiveScopeLight : BaseActive { }

    public class WindDownScopeLight : BaseScopeState { }
}
