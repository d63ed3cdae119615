/*
 * Decodes PNG files into Unity textures and keeps them in a static cache keyed by full path plus
 * flip choice. LoadPngAtPath first looks up the key, then reads the file through Png.TryDecode and
 * checks the pixel byte count. It then copies the bytes into Color32 rows, in the same or reversed
 * order, and builds a mipmapped RGBA32 texture. Loaded becomes true after the first successful
 * decode and false again only through Clear. PurgeMissing drops entries whose Unity object has
 * been destroyed, and ListCached logs each entry's state.
 */
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SFMCosplayLoaderMod.Parsers;

namespace SFMCosplayLoaderMod
{
    /// <summary>Path-based PNG texture cache.</summary>
    internal static class PngBank
    {
        public static bool Loaded { get; private set; }

        /// <summary>
        /// The key comparer ignores case, so paths that differ only in letter case share one entry.
        /// </summary>
        private static readonly Dictionary<string, Texture2D> _byPath = new(StringComparer.OrdinalIgnoreCase);

        public static void Clear()
        {
            _byPath.Clear();
            Loaded = false;
        }

        public static void ListCached(string tag = "Textures")
        {
            if (_byPath.Count == 0)
            {
                Plugin.Instance?.Log?.LogInfo($"[{tag}] PngBank cache is empty.");
                return;
            }
            foreach (var kv in _byPath)
            {
                // An entry is reported alive only when it is non-null and has a positive width.
                var alive = kv.Value != null && kv.Value.width > 0 ? "alive" : "missing";
                Plugin.Instance?.Log?.LogInfo($"[{tag}] '{kv.Key}' → {alive}");
            }
        }

        public static void PurgeMissing()
        {
            // Keys are gathered first because removing from a Dictionary while enumerating it
            // throws.
            var removed = new List<string>();
            foreach (var kv in _byPath)
                if (!kv.Value) removed.Add(kv.Key);
            foreach (var k in removed) _byPath.Remove(k);
            if (removed.Count > 0)
                Plugin.Instance?.Log?.LogInfo($"[Textures] Purged {removed.Count} destroyed cache entries.");
        }

        /// <summary>Load (or return cached) texture from an absolute PNG path.</summary>
        public static Texture2D? LoadPngAtPath(string absolutePath, bool flipVertical = true)
        {
            if (string.IsNullOrWhiteSpace(absolutePath) || !File.Exists(absolutePath)) return null;
            var key = MakeKey(absolutePath, flipVertical);
            // A cached texture is reused only while its Unity object is still alive. A destroyed
            // one is decoded again and overwritten.
            if (_byPath.TryGetValue(key, out var cached) && cached) return cached;

            // Read, decode and overflow exceptions are logged here and turn into a null result.
            try
            {
                var t = DecodePngToTexture(absolutePath, flipVertical);
                if (t != null)
                {
                    _byPath[key] = t;
                    Loaded = true;
                    Plugin.Instance?.Log?.LogInfo($"[Textures] Loaded '{absolutePath}' (flip={flipVertical}).");
                    return t;
                }
            }
            catch (Exception e)
            {
                Plugin.Instance?.Log?.LogWarning($"[Textures] LoadPngAtPath failed '{absolutePath}': {e.Message}");
            }
            return null;
        }

        // --- internals ---

        private static string MakeKey(string absolutePath, bool flip)
        {
            var norm = Path.GetFullPath(absolutePath).Trim();
            // The same file loaded with and without flipping is cached as two separate textures.
            return flip ? norm + "|flip" : norm + "|noflip";
        }

        private static Texture2D? DecodePngToTexture(string file, bool flipVertical)
        {
            if (!Png.TryDecode(File.ReadAllBytes(file), out int width, out int height, out byte[]? rgba) || rgba == null)
            {
                Plugin.Instance?.Log?.LogWarning($"[Textures] PNG decode failed/unsupported -> '{file}'");
                return null;
            }
            // The checked multiply throws on overflow, which the caller's catch turns into null.
            // For example, a 2×3 image expects 24 bytes.
            int expected = checked(width * height * 4);
            if (rgba.Length != expected)
            {
                Plugin.Instance?.Log?.LogWarning($"[Textures] PNG length mismatch '{file}': got={rgba.Length}, expected={expected} (w={width}, h={height})");
                return null;
            }

            var cols = flipVertical ? BytesToColorsFlipped(rgba, width, height) : BytesToColors(rgba, width, height);

            var tex = new Texture2D(width, height, TextureFormat.RGBA32, mipChain: true)
            {
                name = Path.GetFileName(file)
            };
            tex.SetPixels32(cols);
            // The mipmaps are built from the uploaded pixels, and the CPU copy is then released.
            // After this the pixels can no longer be read back.
            tex.Apply(updateMipmaps: true, makeNoLongerReadable: true);
            
            tex.wrapMode = TextureWrapMode.Repeat;
            tex.filterMode = FilterMode.Bilinear;       // smoother sampling

            // extra safety (may not exist on every version):
            try { UnityEngine.Object.DontDestroyOnLoad(tex); } catch { }
            try { tex.hideFlags = HideFlags.DontSave; } catch { }

            return tex;
        }

        /// <summary>
        /// Source rows are read in order but written from the last row upward, because row 0 of
        /// SetPixels32 is the bottom of the texture. For width 1 and height 2, bytes 0–3 go to
        /// cols[1] and bytes 4–7 go to cols[0].
        /// </summary>
        private static Color32[] BytesToColorsFlipped(byte[] rgba, int width, int height)
        {
            var cols = new Color32[width * height];
            int src = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                int dstRow = y * width;
                for (int x = 0; x < width; x++)
                {
                    byte r = rgba[src++], g = rgba[src++], b = rgba[src++], a = rgba[src++];
                    cols[dstRow + x] = new Color32(r, g, b, a);
                }
            }
            return cols;
        }

        /// <summary>
        /// Keeps byte order, so the first source row ends up as the bottom row of the texture.
        /// </summary>
        private static Color32[] BytesToColors(byte[] rgba, int width, int height)
        {
            var cols = new Color32[width * height];
            int src = 0;
            for (int y = 0; y < height; y++)
            {
                int dstRow = y * width;
                for (int x = 0; x < width; x++)
                {
                    byte r = rgba[src++], g = rgba[src++], b = rgba[src++], a = rgba[src++];
                    cols[dstRow + x] = new Color32(r, g, b, a);
                }
            }
            return cols;
        }
    }
}
