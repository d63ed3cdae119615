// Stand-in for BepInEx (IL2CPP), which comes with the game: only the members the mod calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// GUID and Version are dropped in this stub; BepInEx keeps all three.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => this.Name = Name;

        public string Name { get; }
    }
}

namespace BepInEx.Configuration
{
    // the mod only names this namespace
    public class ConfigFile { }
}

namespace BepInEx.Logging
{
    public record ManualLogSource(string SourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName,10}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{SourceName,10}] {data}");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        // the components that plugins added, for the host to start
        internal static readonly List<MonoBehaviour> Components = new();

        protected BasePlugin() =>
            Log = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);

        public ManualLogSource Log { get; }

        public abstract void Load();

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            Components.Add(component);
            return component;
        }
    }
}
