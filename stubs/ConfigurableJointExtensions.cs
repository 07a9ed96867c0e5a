// The SetTargetRotationLocal extension that RagdollGuide calls: a joint's targetRotation is the
// rotation the joint must undo, expressed in the joint's own frame (its axis and secondaryAxis).
using UnityEngine;

public static class ConfigurableJointExtensions
{
    public static void SetTargetRotationLocal(this ConfigurableJoint joint, Quaternion targetLocalRotation, Quaternion startLocalRotation)
    {
        // The joint frame: x along axis, y along secondaryAxis made orthogonal, z their cross product.
        Vector3 x = joint.axis.normalized;
        Vector3 z = Vector3.Cross(x, joint.secondaryAxis).normalized;
        Vector3 y = Vector3.Cross(z, x).normalized;
        Quaternion frame = Quaternion.LookRotation(z, y);

        // The change from the start pose, inverted (a drive pulls toward the inverse), seen in the joint frame.
        Quaternion change = Quaternion.Inverse(targetLocalRotation) * startLocalRotation;
        joint.targetRotation = Quaternion.Inverse(frame) * change * frame;
    }
}
