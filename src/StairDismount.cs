using UnityEngine;

/// <summary>
/// The ragdoll's main script that RagdollPartScript points to.
/// </summary>
public class StairDismount : MonoBehaviour
{
}
