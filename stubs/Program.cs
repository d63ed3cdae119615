// Stand-in host playing BepInEx and Unity: loads the plugins in a folder, calls their Load(), then Start() on the components they added.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Unity.IL2CPP;

foreach (var dll in Directory.GetFiles(Path.GetFullPath(args[0]), "*.dll"))
    foreach (var type in Assembly.LoadFrom(dll).GetTypes())
        if (type.IsSubclassOf(typeof(BasePlugin)) && !type.IsAbstract)
            ((BasePlugin)Activator.CreateInstance(type)!).Load();

// Only Start is called; Unity also calls Awake and Update.
foreach (var component in BasePlugin.Components)
    component.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
