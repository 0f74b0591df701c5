using System.IO;
using Example;

// The config directory is BepInEx/config under the working directory, as in a game install.
Host.StartPlugin(Path.Combine("BepInEx", "config"), withRiskOfOptions: true);
