/*
 * Component that, once it starts, loads every .png file under PluginDir and its subfolders into
 * PngBank with the default vertical flip. Loading happens synchronously inside Start.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Il2CppInterop.Runtime.Injection;
using System;
using System.IO;
using UnityEngine;

namespace SFMCosplayLoaderMod
{
    // minimal MB with injected ctor so IL2CPP can construct it
    public class PngPreloader : MonoBehaviour
    {
        /// <summary>
        /// Must be set before Start runs, because Directory.GetFiles throws on a null path.
        /// </summary>
        internal string PluginDir = null;

        /// <summary>
        /// Used when the runtime wraps an existing native object.
        /// </summary>
        public PngPreloader(IntPtr handle) : base(handle) { }
        public PngPreloader() : base(ClassInjector.DerivedConstructorPointer<PngPreloader>())
        {
            // required for IL2CPP
            ClassInjector.DerivedConstructorBody(this);
        }

        private void Start()
        {
            foreach (var file in Directory.GetFiles(PluginDir, "*.png", SearchOption.AllDirectories))
                PngBank.LoadPngAtPath(file);
        }
    }
}
