/*
 * BepInEx entry point: Load keeps this plugin in Instance, then adds a PngPreloader component
 * given the folder that holds the plugin's assembly.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using System.IO;

namespace SFMCosplayLoaderMod
{
    [BepInPlugin("SFMCosplayLoaderMod", "SFMCosplayLoaderMod", "1.0.0")]
    public class Plugin : BasePlugin
    {
        internal static Plugin? Instance { get; private set; }

        public override void Load()
        {
            Instance = this;
            AddComponent<PngPreloader>().PluginDir = Path.GetDirectoryName(typeof(Plugin).Assembly.Location)!;
        }
    }
}
