using RoR2;

namespace RailgunnerTweaks
{
    /// <summary>The FOV of the player's camera with no scope effect, including the body's FOV modifiers.</summary>
    internal static class CameraFov
    {
        /// <summary>
        /// Blends the body's camera params over the basic defaults at full weight, so a missing
        /// field keeps its basic value. With no target params or camera params, the basic FOV is
        /// returned.
        /// </summary>
        public static float GetUnscopedFov(CameraTargetParams targetParams)
        {
            CharacterCameraParamsData blended = CharacterCameraParamsData.basic;
            if (targetParams && targetParams.cameraParams)
            {
                CharacterCameraParamsData data = targetParams.cameraParams.data;
                CharacterCameraParamsData.Blend(ref data, ref blended, 1f);
            }

            return blended.fov.value;
        }
    }
}
