using BepInEx;
using BepInEx.Bootstrap;
using RailgunnerTweaks;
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
    }
}
