using UnityEngine;

/// <summary>
/// While active, the special ability owns the time scale and the wheel sound.
/// </summary>
public class PlayerSpecialAbility : MonoBehaviour
{
    public bool active;
}
