using System;
using System.IO;
using EntityStates.Railgunner.Scope;
using Example;
using RiskOfOptions.Options;
using RoR2;
using UnityEngine;

// The config directory is BepInEx/config under the working directory, as in a game install.
Host.StartPlugin(Path.Combine("BepInEx", "config"), withRiskOfOptions: true);

// Variable zoom: the heavy scope's wind-up, then its active state scrolled up a notch, easing over the next frames.
EntityStateMachine railgunner = Host.CreateBody("RailgunnerBody(Clone)");
Console.WriteLine($"Heavy wind-up FOV: {Host.OverrideFov(Host.Enter(railgunner, new WindUpScopeHeavy())):F2}");
BaseScopeState active = Host.Enter(railgunner, new ActiveScopeHeavy());
Host.Scroll(1f);
for (int frame = 1; frame <= 5; frame++)
{
    Host.RunFrames(1);
    Console.WriteLine($"Scrolled up a notch, after {frame * Host.FrameTime:F3} s: {Host.OverrideFov(active):F2}");
}

// Scoped sensitivity: the camera's look input once the heavy scope is back at 4x.
Host.Scroll(-1f);
Host.RunFrames(5);
Console.WriteLine($"Look input (10, 4) scoped at 4x: {Host.CollectLookInput(railgunner.GetComponent<CameraTargetParams>(), new Vector2(10f, 4f))}");

// Crosshair hiding: the heavy scope's crosshair as the game creates it, and each part's CanvasGroup after Awake.
foreach (Transform part in Host.CreateCrosshair("RailgunnerScopeCrosshairHeavy(Clone)").transform.GetComponentsInChildren<Transform>(true))
{
    CanvasGroup group = part.GetComponent<CanvasGroup>();
    Console.WriteLine($"Crosshair part '{part.name}': {(group ? $"alpha {group.alpha}" : "no CanvasGroup")}");
}

// Settings: variable zoom turned off the way a player does, through its checkbox on Risk of Options' page, then on
// again, which leaves the saved settings as they were.
CheckBoxOption enableVariableZoom = Host.FindOption<CheckBoxOption>("EnableVariableZoom");
enableVariableZoom.configEntry.Value = false;
Console.WriteLine($"Active scope FOV with variable zoom off: {Host.OverrideFov(active):F2}");
enableVariableZoom.configEntry.Value = true;
