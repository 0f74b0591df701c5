using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace RailgunnerTweaks
{
    internal partial class VariableZoom
    {
        /// <summary>Per-frame driver for the feature.</summary>
        private class Driver : MonoBehaviour
        {
            public VariableZoom owner;

            /// <summary>
            /// Tick runs on every Unity Update while the object exists.
            /// </summary>
            private void Update()
            {
                owner.Tick();
            }
        }

        /// <summary>A scope's camera params override whose FOV is changed.</summary>
        private class TrackedOverride
        {
            public CameraTargetParams.CameraParamsOverride cameraOverride;
            public CameraTargetParams targetParams;
            public Scope scope;

            /// <summary>The vanilla FOV, restored if the feature is disabled mid-zoom.</summary>
            public float originalFov;
        }

        /// <summary>One of the scopes. Each has its own zoom state and levels.</summary>
        private class ScopeZoom
        {
            /// <summary>
            /// -1 means no level is chosen yet, and GetIndex then picks the middle level.
            /// </summary>
            public int index = -1;

            /// <summary>The enabled levels, in ascending order, built from the scope's config the first time they're needed.</summary>
            public List<float> levels;

            private float easeFrom;
            private float easeTo;
            private float easeStartTime = float.NegativeInfinity;

            /// <summary>False before the first zoom of this scope since launch.</summary>
            public bool HasValue => easeTo > 0f;

            // Easing in log space multiplies evenly between the two levels
            public float Current
            {
                get
                {
                    float transitionTime = PluginConfig.ZoomTransitionTime.Value;
                    float t = Time.time - easeStartTime;
                    // A transition time of 0 or less skips easing, which also avoids dividing by
                    // zero.
                    if (transitionTime <= 0f || t >= transitionTime)
                    {
                        return easeTo;
                    }

                    float v = Mathf.SmoothStep(0f, 1f, t / transitionTime);
                    // Log space needs both ends above 0. For example, 2x to 8x passes 4x at the
                    // halfway point.
                    return Mathf.Exp(Mathf.Lerp(Mathf.Log(easeFrom), Mathf.Log(easeTo), v));
                }
            }

            public void SnapTo(float zoom)
            {
                easeFrom = easeTo = zoom;
                // NegativeInfinity makes Current return easeTo at once.
                easeStartTime = float.NegativeInfinity;
            }

            public void EaseTo(float zoom)
            {
                // Starts from the zoom currently shown, so a scroll during an ease continues
                // smoothly with no jump.
                easeFrom = HasValue ? Current : zoom;
                easeTo = zoom;
                easeStartTime = Time.time;
            }
        }

        /// <summary>Indices into <see cref="zooms"/>.</summary>
        private enum Scope
        {
            Default = 0,
            Alternate = 1
        }
    }
}
