using UnityEngine;

/// <summary>
/// An NPC that bullets can hit. Once it loses control it goes limp like RagdollScript does it:
/// the Animator stops and its bodies are handed to physics.
/// </summary>
public class AztecaNPC : MonoBehaviour
{
    public Transform target;
    public bool loseControl;
    public float health = 100;

    void Update()
    {
        Animator _anim = GetComponent<Animator>();

        if (loseControl && _anim.enabled)
        {
            _anim.enabled = false;

            foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
                rb.isKinematic = false;
        }
    }
}
