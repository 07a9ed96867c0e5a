/*
 * Pulls each ragdoll body toward its paired target transform every physics step by setting a
 * velocity proportional to the gap. When overrideRig is set, Start also applies the trigger,
 * kinematic and interpolation settings once.
 */
using UnityEngine;

public class RagdollStability : MonoBehaviour {

    public Transform[] targetBody;
    public Rigidbody[] bodyParts;
    Collider[] colliders;

    public bool isKinematic;
    public bool isTrigger;

    [Range(0f, 2000f)]
    public float spring = 1000f;

    public bool overrideRig = true;
    public RigidbodyInterpolation interpolation = RigidbodyInterpolation.Interpolate;

	// Use this for initialization
	void Start () {
        colliders = GetComponentsInChildren<Collider>();
        if (overrideRig)
        {
            foreach (Collider c in colliders)
            {
                c.isTrigger = isTrigger;
            }
            foreach (Rigidbody r in bodyParts)
            {
                r.isKinematic = isKinematic;
                r.interpolation = interpolation;
            }
        }
	}
	
	void FixedUpdate () {
        for (int i = 0; i < bodyParts.Length; i++)
        {
            // In FixedUpdate, deltaTime is the fixed step: a 0.1 m gap with spring 1000 and a 0.02
            // s step gives 2 m/s; the arrays pair by index.
            bodyParts[i].velocity = (targetBody[i].position -
                bodyParts[i].position) * spring * Time.deltaTime;
        }
	}
}
