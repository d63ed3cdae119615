/*
 * Wraps StbImageSharp's in-memory decoder in a try pattern, so any exception from it, such as for
 * bytes that are not an image, gives false with zero size and null pixels.
 */
using StbImageSharp;
using System;

namespace SFMCosplayLoaderMod.Parsers
{
    /// <summary>PNG decoding to 8-bit RGBA, rows top-down as in the file.</summary>
    internal static class Png
    {
        public static bool TryDecode(byte[] data, out int width, out int height, out byte[]? rgba)
        {
            try
            {
                // Four channels are requested whatever the file stores, so palette or grey images
                // also come out as four bytes per pixel.
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                (width, height, rgba) = (image.Width, image.Height, image.Data);
                return true;
            }
            catch (Exception)
            {
                (width, height, rgba) = (0, 0, null);
                return false;
            }
        }
    }
}
