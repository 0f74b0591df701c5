using System;
using System.IO;
using EntityStates.Railgunner.Scope;
using Example;
using RoR2;

// The config directory is BepInEx/config under the working directory, as in a game install.
Host.StartPlugin(Path.Combine("BepInEx", "config"), withRiskOfOptions: true);

// Variable zoom: the heavy scope's wind-up, then its active state scrolled up a notch, easing over the next frames.
const float vanillaHeavyScopeFov = 18.22f;
EntityStateMachine railgunner = Host.CreateBody("RailgunnerBody(Clone)");
WindUpScopeHeavy windUp = new WindUpScopeHeavy { scopeFov = vanillaHeavyScopeFov };
railgunner.SetState(windUp);
Console.WriteLine($"Heavy wind-up FOV: {Host.OverrideFov(windUp):F2}");
ActiveScopeHeavy active = new ActiveScopeHeavy { scopeFov = vanillaHeavyScopeFov };
railgunner.SetState(active);
Host.Scroll(1f);
for (int frame = 1; frame <= 5; frame++)
{
    Host.RunFrames(1);
    Console.WriteLine($"Scrolled up a notch, after {frame * Host.FrameTime:F3} s: {Host.OverrideFov(active):F2}");
}
