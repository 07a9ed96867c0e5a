/*
 * Keeps the character's rigidbodies kinematic from Start. On Space it hands control to physics: it
 * turns off PlayerControl input, the CharacterController and the Animator, and lets all child
 * bodies simulate.
 */
using UnityEngine;

public class RagdollScript : MonoBehaviour
{
    void SetKinematic(bool newValue)
    {
        Rigidbody[] bodies = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in bodies)
        {
            rb.isKinematic = newValue;
        }
    }

    // Use this for initialization
    void Start()
    {
        SetKinematic(true);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            var controller = GetComponent<PlayerControl>();
            controller.controlable = false;
            controller.loseControl = true;
            GetComponent<CharacterController>().enabled = false;
            SetKinematic(false);
            GetComponent<Animator>().enabled = false;
        }
    }
}
