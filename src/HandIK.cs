/*
 * Pulls the left hand toward the object tagged Fire. OnAnimatorIK measures the distance from the
 * left shoulder to the target, and the next Update uses it to raise the IK weight when the target
 * is closer than 0.8 and lower it otherwise.
 */
using UnityEngine;

public class HandIK : MonoBehaviour {

private float leftHandWeight;
private Vector3 leftHitPos;

public Transform target;
public float leftHitDist;

private Animator _anim;
private Transform leftHandBonePos;

	// Use this for initialization
void Start () {
		
		_anim = transform.GetComponent <Animator> ();
	
		target = GameObject.FindGameObjectWithTag("Fire").transform;
}
	
	// Update is called once per frame
void Update () {
	
			if (leftHitDist > 0.8f) {
			
			leftHandWeight -= 0.5f * Time.deltaTime;
			
		}
		
			if (leftHitDist < 0.8f) {
			
			leftHandWeight += 0.5f * Time.deltaTime;
			
		}
		
		// At 0.5 per second the weight takes one second to go from 0 to its 0.5 cap, and at
		// exactly 0.8 it holds steady.
		leftHandWeight = Mathf.Clamp (leftHandWeight, 0.0f, 0.5f);
		
}

void OnAnimatorIK () {
	
leftHandBonePos = _anim.GetBoneTransform (HumanBodyBones.LeftShoulder);
	
	// The IK goal is set only while yaw is within 90 degrees of 0.
	if (transform.rotation.eulerAngles.y < 90 || transform.rotation.eulerAngles.y > 270) {
			
		_anim.SetIKPosition (AvatarIKGoal.LeftHand, target.position);
		_anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, leftHandWeight);
		
		}

leftHitDist = Vector3.Distance (leftHandBonePos.position, target.position);
	
		
	
}
	
}
