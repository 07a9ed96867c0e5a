using UnityEngine;

/// <summary>
/// A car's damage state: its health and whether it still has its glass.
/// </summary>
public class CarJointControl : MonoBehaviour
{
    public float health = 100;
    public bool glass = true;
}
