/*
 * Turns an armature's current Transforms into skinning data, and checks that hierarchy for helper
 * nodes and moved or scaled transforms. Its three static helpers share no state and can be called
 * in any order. Each one treats a missing (destroyed or null) Transform as neutral.
 */
using BepInEx.Logging;
using System;
using System.Collections.Generic;
using UnityEngine;
using SFMCosplayLoaderMod.Parsers;

namespace SFMCosplayLoaderMod
{
    internal static class BindposeUtils
    {
        public static Matrix4x4[] BuildFallbackBindposes(Transform[] bones, Transform? targetRoot)
        {
            var bindposes = new Matrix4x4[bones.Length];
            var rootLtoW = targetRoot ? targetRoot.localToWorldMatrix : Matrix4x4.identity;
            for (int i = 0; i < bones.Length; i++)
            {
                var b = bones[i];
                // A missing bone falls back to identity, so its bind pose becomes the root's
                // local-to-world matrix alone.
                var boneWtoL = b ? b.worldToLocalMatrix : Matrix4x4.identity;
                // Maps a point from root-local space into the bone's local space, making the
                // bone's current pose relative to the root its bind pose.
                bindposes[i] = boneWtoL * rootLtoW;
            }
            return bindposes;
        }

        public static bool DetectControlParents(Transform? armatureRoot)
        {
            if (!armatureRoot) return false;

            string[] pats = {"PlayerBoneScaleAdjuster","BreastRotateL","BreastRotateR","BreastRotate_L","BreastRotate_R",
                             "CTRL_","Control_","RigHelper","ScaleAdjuster" };

            // Breadth-first walk that includes the root itself and stops at the first node whose
            // name contains any pattern. The match ignores case, so "ctrl_Arm" matches "CTRL_".
            var q = new Queue<Transform>();
            q.Enqueue(armatureRoot);
            while (q.Count > 0)
            {
                var t = q.Dequeue();
                if (!t) continue;
                foreach (var p in pats)
                    if (t.name.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0) return true;
                for (int i = 0; i < t.childCount; i++) q.Enqueue(t.GetChild(i));
            }
            return false;
        }

        public static bool HasNonIdentity(Transform? t)
        {
            if (!t) return false;

            // Counts as rotated when the local Euler angles are more than 0.01 from zero.
            bool rot = Vector3.Distance(t.localRotation.eulerAngles, Vector3.zero) > 0.01f;
            // A squared magnitude of 0.000001 equals an offset length of 0.001.
            bool pos = t.localPosition.sqrMagnitude > 0.000001f;
            // Each scale axis may differ from 1 by up to 0.0001 and still count as unscaled.
            bool scl = Mathf.Abs(t.localScale.x - 1f) > 0.0001f ||
                       Mathf.Abs(t.localScale.y - 1f) > 0.0001f ||
                       Mathf.Abs(t.localScale.z - 1f) > 0.0001f;

            return rot || pos || scl;
        }
    }
}
