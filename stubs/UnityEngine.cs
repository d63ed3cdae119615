// Stand-in for the Unity engine that comes with the game: only the members the mod calls.
// Transform matrices come from position and scale through the parents; rotation stays out of them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == as in Unity, Equals left as it is
    public class Object
    {
        private bool _destroyed;

        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Marks the object destroyed at once, while Unity defers destruction until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object obj) => obj._destroyed = true;
        /// <summary>
        /// Does nothing here, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // as in Unity: a destroyed object is false, and equal to null
        public static implicit operator bool(Object? o) => o is not null && !o._destroyed;
        public static bool operator ==(Object? a, Object? b) => a is null || b is null ? !(a ?? b) : ReferenceEquals(a, b);
        public static bool operator !=(Object? a, Object? b) => !(a == b);
    }

    public class MonoBehaviour : Object
    {
        public MonoBehaviour(IntPtr handle) { }
    }

    public enum HideFlags { DontSave }
    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Repeat }
    public enum FilterMode { Bilinear = 1 }

    public record struct Color32(byte r, byte g, byte b, byte a);

    public class Texture2D : Object
    {
        private Color32[] _pixels = Array.Empty<Color32>();

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => (this.width, this.height) = (width, height);

        public int width { get; }
        public int height { get; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }

        /// <summary>
        /// Keeps the caller's array itself, so later changes to it show through, while Unity copies
        /// the colors into the texture.
        /// </summary>
        public void SetPixels32(Color32[] colors) => _pixels = colors;
        /// <summary>
        /// Returns the stored array, while Unity returns a fresh copy on each call.
        /// </summary>
        public Color32[] GetPixels32() => _pixels;
        /// <summary>
        /// Uploads nothing, while in Unity Apply sends the pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
        public float sqrMagnitude => x * x + y * y + z * z;
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt(new Vector3(a.x - b.x, a.y - b.y, a.z - b.z).sqrMagnitude);
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles { get; set; }
    }

    public struct Matrix4x4
    {
        // row by row: m<row><column>
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        public static Matrix4x4 identity => Scaled(new(1, 1, 1), Vector3.zero);

        // scales, then moves
        internal static Matrix4x4 Scaled(Vector3 s, Vector3 p) =>
            new() { m00 = s.x, m11 = s.y, m22 = s.z, m33 = 1, m03 = p.x, m13 = p.y, m23 = p.z };

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var o = new Matrix4x4();
            for (int i = 0; i < 16; i++)
                for (int k = 0; k < 4; k++)
                    Unsafe.Add(ref o.m00, i) += Unsafe.Add(ref a.m00, i / 4 * 4 + k) * Unsafe.Add(ref b.m00, k * 4 + i % 4);
            return o;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public class Transform : Object
    {
        private readonly Transform? _parent;
        private readonly List<Transform> _children = new();

        public Transform(string name, Transform? parent = null)
        {
            this.name = name;
            _parent = parent;
            parent?._children.Add(this);
        }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; } = new(1, 1, 1);

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public Matrix4x4 localToWorldMatrix =>
            (_parent?.localToWorldMatrix ?? Matrix4x4.identity) * Matrix4x4.Scaled(localScale, localPosition);

        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                var (s, p) = (localScale, localPosition);
                return Matrix4x4.Scaled(new(1 / s.x, 1 / s.y, 1 / s.z), new(-p.x / s.x, -p.y / s.y, -p.z / s.z)) * (_parent?.worldToLocalMatrix ?? Matrix4x4.identity);
            }
        }
    }
}
