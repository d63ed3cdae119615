/*
 * Checks BindposeUtils on stub transforms: fallback bindposes from bone and root matrices, null
 * bones and a null root, a helper bone found anywhere under an armature, and whether a local
 * transform is off identity.
 */
using SFMCosplayLoaderMod;
using UnityEngine;
using Xunit;

public class BindposeUtilsTests
{
    [Fact]
    public void Fallback_bindpose_is_the_bone_worldToLocal_times_the_root_localToWorld()
    {
        var root = new Transform("Root") { localPosition = new(0, 0, 1), localScale = new(2, 2, 2) };
        var bone = new Transform("Hips", root) { localPosition = new(1, 0, 0) };

        var poses = BindposeUtils.BuildFallbackBindposes(new[] { bone, null! }, root);

        // the bone stands at (1, 0, 0) in the root's space
        var expected = Matrix4x4.identity;
        // Traced: the root's worldToLocal halves the scale and shifts z by -0.5, which cancels the
        // root's localToWorld, leaving the bone's own inverse, a move of -1 along x.
        expected.m03 = -1;
        Assert.Equal(expected, poses[0]);
        // A null bone slot yields the root's localToWorld unchanged, and the next assert shows
        // that a null root leaves the bone's worldToLocal as it is.
        Assert.Equal(root.localToWorldMatrix, poses[1]);
        Assert.Equal(bone.worldToLocalMatrix, BindposeUtils.BuildFallbackBindposes(new[] { bone }, null)[0]);
    }

    [Fact]
    public void DetectControlParents_finds_a_helper_name_at_any_depth_in_any_case()
    {
        var armature = new Transform("Armature");
        var spine = new Transform("Spine", new Transform("Hips", armature));
        Assert.False(BindposeUtils.DetectControlParents(armature));
        Assert.False(BindposeUtils.DetectControlParents(null));

        // A name three levels below the armature is enough to turn the result true.
        new Transform("breastrotate_l", spine);

        Assert.True(BindposeUtils.DetectControlParents(armature));
    }

    [Fact]
    public void HasNonIdentity_sees_rotation_position_or_scale_off_identity()
    {
        Assert.False(BindposeUtils.HasNonIdentity(new Transform("Bone")));
        Assert.False(BindposeUtils.HasNonIdentity(null));
        Assert.True(BindposeUtils.HasNonIdentity(new Transform("Bone") { localRotation = new() { eulerAngles = new(0, 90, 0) } }));
        Assert.True(BindposeUtils.HasNonIdentity(new Transform("Bone") { localPosition = new(0, 0.01f, 0) }));
        Assert.True(BindposeUtils.HasNonIdentity(new Transform("Bone") { localScale = new(1, 1, 1.01f) }));
    }
}
