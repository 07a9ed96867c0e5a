using UnityEngine;

/// <summary>
/// The player's movement is CoolGuyControl's; this adds the state the other scripts read from the
/// player: health, death, aiming and what the hands are doing.
/// </summary>
public class PlayerControl : CoolGuyControl
{
    // 2 is the pistol and 0 empty hands (GunControl).
    public static int currentWeapon;

    [Header("Player State")]
    public bool handsOnHandle;
    public bool ridingCar;
    public bool takeOffHelmet;

    float health = 100;

    /// <summary>
    /// Health at 0 or below starts the death sequence.
    /// </summary>
    public float playerHealth
    {
        get { return health; }
        set
        {
            health = value;

            if (health <= 0)
                GetComponent<PlayerDeath>().GetKilled();
        }
    }

    public bool died
    {
        get { return GetComponent<PlayerDeath>().died; }
    }

    public bool isAiming
    {
        get { return GetComponent<PlayerGun>().smoothFollowClip.aiming; }
    }
}
