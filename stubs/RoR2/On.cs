// Stand-in for the game's generated hook events (On.*): a game method runs through every handler subscribed to its
// event, each given the next one as orig, as stacked detours do; with none subscribed it runs its own body.
using System;

namespace On
{
    internal static class HookChain
    {
        /// <summary>Wraps body in each handler, the last subscribed outermost.</summary>
        internal static TOrig Wrap<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> bind) where THook : Delegate
        {
            TOrig next = body;
            if (hooks != null)
            {
                foreach (Delegate hook in hooks.GetInvocationList())
                {
                    next = bind((THook)hook, next);
                }
            }

            return next;
        }
    }
}

namespace On.RoR2.UI
{
    public static class CrosshairController
    {
        public delegate void orig_Awake(global::RoR2.UI.CrosshairController self);

        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.CrosshairController self);

        public static event hook_Awake Awake;

        internal static orig_Awake Chain(orig_Awake body)
        {
            return HookChain.Wrap<hook_Awake, orig_Awake>(Awake, body, (hook, orig) => self => hook(orig, self));
        }
    }
}

namespace On.EntityStates.Railgunner.Scope
{
    public static class BaseScopeState
    {
        public delegate void orig_StartScopeParamsOverride(global::EntityStates.Railgunner.Scope.BaseScopeState self, float transitionDuration);

        public delegate void hook_StartScopeParamsOverride(orig_StartScopeParamsOverride orig, global::EntityStates.Railgunner.Scope.BaseScopeState self, float transitionDuration);

        public static event hook_StartScopeParamsOverride StartScopeParamsOverride;

        internal static orig_StartScopeParamsOverride Chain(orig_StartScopeParamsOverride body)
        {
            return HookChain.Wrap<hook_StartScopeParamsOverride, orig_StartScopeParamsOverride>(
                StartScopeParamsOverride, body, (hook, orig) => (self, transitionDuration) => hook(orig, self, transitionDuration));
        }
    }

    public static class BaseActive
    {
        public delegate void orig_OnExit(global::EntityStates.Railgunner.Scope.BaseActive self);

        public delegate void hook_OnExit(orig_OnExit orig, global::EntityStates.Railgunner.Scope.BaseActive self);

        public static event hook_OnExit OnExit;

        internal static orig_OnExit Chain(orig_OnExit body)
        {
            return HookChain.Wrap<hook_OnExit, orig_OnExit>(OnExit, body, (hook, orig) => self => hook(orig, self));
        }
    }
}
