/*
 * Makes a ConfigurableJoint ragdoll follow an animated skeleton. Each frame, every joint's angular
 * drives get the spring value and free angular motion. Then each joint receives the paired
 * target's current local rotation, along with the rotation stored at Start.
 */
using UnityEngine;

public class RagdollGuide : MonoBehaviour {
    
    public ConfigurableJoint[] playerParts;
    public Transform[] targetParts;
    public Quaternion[] startRots;

    [Range(0f, 5000f)]
    public float spring = 5000f;

    // Use this for initialization
    void Start () {
        // Start rotations come from the targets, not the joints; targetParts needs at least as
        // many entries as playerParts, because the arrays pair by index.
        startRots = new Quaternion[playerParts.Length];
        for (int i = 0; i < playerParts.Length; i++)
        {
            startRots[i] = targetParts[i].localRotation;
        }
    }
	
	// Update is called once per frame
	void Update () {
        foreach(ConfigurableJoint j in playerParts)
        {
            var angularXDrive = j.angularXDrive;
            angularXDrive.positionSpring = spring;
            j.angularXDrive = angularXDrive;

            var angularYZDrive = j.angularYZDrive;
            angularYZDrive.positionSpring = spring;
            j.angularYZDrive = angularYZDrive;

            j.angularXMotion = ConfigurableJointMotion.Free;
            j.angularYMotion = ConfigurableJointMotion.Free;
            j.angularZMotion = ConfigurableJointMotion.Free;
        }

        for (int i = 0; i < playerParts.Length; i++)
        {
            Quaternion target = targetParts[i].localRotation;
            playerParts[i].SetTargetRotationLocal(target, startRots[i]);
        }
    }
}
