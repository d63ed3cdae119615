/*
 * Tests PNG loading end to end: once through the stub host process running the built plugin from
 * the test data folder, and directly through PngBank for flipping, caching and cache upkeep, with
 * log lines read from the host's output or captured from Console.
 */
using System;
using System.Diagnostics;
using System.IO;
using BepInEx.Unity.IL2CPP;
using SFMCosplayLoaderMod;
using UnityEngine;
using Xunit;

// PngBank, Plugin.Instance and the console are shared by all tests
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PngTests
{
    // rgba.png, sub/palette.png and bad.png, which is not a PNG
    private static readonly string Data = Path.Combine(AppContext.BaseDirectory, "data");

    /// <summary>
    /// Swaps Console.Out for a StringWriter around the action, restores it afterwards and returns
    /// what was written, including the stub logger's lines.
    /// </summary>
    private static string ConsoleOf(Action action)
    {
        var (before, output) = (Console.Out, new StringWriter());
        Console.SetOut(output);
        action();
        Console.SetOut(before);
        return output.ToString();
    }

    [Fact]
    public void Host_starts_the_plugin_which_preloads_each_png_under_its_folder()
    {
        // The host loads every dll in the folder it is given, so the plugin and its decoder are
        // copied next to the PNGs, and that folder becomes the plugin folder too.
        foreach (var dll in new[] { typeof(Plugin).Assembly.Location, typeof(StbImageSharp.ImageResult).Assembly.Location })
            File.Copy(dll, Path.Combine(Data, Path.GetFileName(dll)), overwrite: true);

        var host = Process.Start(new ProcessStartInfo("dotnet", $"{typeof(BasePlugin).Assembly.Location} {Data}") { RedirectStandardOutput = true })!;
        var output = host.StandardOutput.ReadToEnd();

        Assert.Contains($"[Info   :SFMCosplayLoaderMod] [Textures] Loaded '{Data}/rgba.png'", output);
        Assert.Contains($"Loaded '{Data}/sub/palette.png'", output);
        Assert.Contains($"[Warning:SFMCosplayLoaderMod] [Textures] PNG decode failed/unsupported -> '{Data}/bad.png'", output);
    }

    [Fact]
    public void LoadPngAtPath_gives_a_texture_cached_by_path_and_flip()
    {
        var tex = PngBank.LoadPngAtPath($"{Data}/rgba.png")!;
        var unflipped = PngBank.LoadPngAtPath($"{Data}/rgba.png", flipVertical: false)!;

        Assert.Equal((2, 3, "rgba.png", FilterMode.Bilinear), (tex.width, tex.height, tex.name, tex.filterMode));
        // the file's rows, top-down, are red 10, 20, 30 with green 0, 1 across; Unity's run bottom-up
        Assert.Equal(new Color32(30, 0, 0, 255), tex.GetPixels32()[0]);
        // Index 5 is the last pixel, the second column of the file's top row: red 10, green 1.
        Assert.Equal(new Color32(10, 1, 0, 255), tex.GetPixels32()[5]);
        Assert.Equal(new Color32(10, 0, 0, 255), unflipped.GetPixels32()[0]);
        // The same path with the default flip gives back the very same cached instance.
        Assert.Same(tex, PngBank.LoadPngAtPath($"{Data}/rgba.png"));
        Assert.True(PngBank.Loaded);
        // An empty path and a missing file both give null.
        Assert.Null(PngBank.LoadPngAtPath(""));
        Assert.Null(PngBank.LoadPngAtPath($"{Data}/missing.png"));
    }

    [Fact]
    public void Cache_upkeep_lists_entries_purges_destroyed_ones_and_clears()
    {
        // Load sets Plugin.Instance, and Clear drops entries that earlier tests left in the shared
        // static cache.
        new Plugin().Load();
        PngBank.Clear();
        var kept = PngBank.LoadPngAtPath($"{Data}/rgba.png")!;
        // Destroying only marks the texture, so its entry stays cached until PurgeMissing and is
        // listed as missing.
        UnityEngine.Object.Destroy(PngBank.LoadPngAtPath($"{Data}/sub/palette.png")!);

        var listed = ConsoleOf(() => PngBank.ListCached());
        var purged = ConsoleOf(PngBank.PurgeMissing);

        // Keys join the path with the flip choice.
        Assert.Contains($"'{Data}/rgba.png|flip' → alive", listed);
        Assert.Contains($"'{Data}/sub/palette.png|flip' → missing", listed);
        Assert.Contains("[Textures] Purged 1 destroyed cache entries.", purged);
        Assert.Same(kept, PngBank.LoadPngAtPath($"{Data}/rgba.png"));
        PngBank.Clear();
        Assert.False(PngBank.Loaded);
        Assert.Contains("[Textures] PngBank cache is empty.", ConsoleOf(() => PngBank.ListCached()));
    }
}
