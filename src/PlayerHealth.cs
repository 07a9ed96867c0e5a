/*
 * Mirrors player health on a slider, fading its colours to red below 40 and to green otherwise. It
 * regenerates health while the player is alive and under 100 by repeatedly scheduling HealthRegen.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PlayerHealth : MonoBehaviour {

	public Slider healthBar;
	public Image healthBarFill;
    public Image healthBarBG;

    [Header("Colors")]
	public Color greenCol;
	public Color redCol;
    public Color darkGreenCol;
    public Color darkRedCol;

    bool healthRegeneration;
    bool invokeRegeneration;

    PlayerControl player;

    void Start()
    {
        player = GetComponent<PlayerControl>();
    }

    void Update()
    {
        healthBar.value = player.playerHealth;

        if (player.playerHealth < 40)
        {
            healthBarBG.color = Color.Lerp(healthBarBG.color, darkRedCol, 3 * Time.deltaTime);
            healthBarFill.color = Color.Lerp(healthBarFill.color, redCol, 3 * Time.deltaTime);
        }
        else
        {
            healthBarBG.color = Color.Lerp(healthBarBG.color, darkGreenCol, 3 * Time.deltaTime);
            healthBarFill.color = Color.Lerp(healthBarFill.color, greenCol, 3 * Time.deltaTime);
        }

        // At full health or after death, any pending regeneration is cancelled and both flags are
        // reset.
        if (player.playerHealth < 100 && player.died == false)
        {
            healthRegeneration = true;
        }
        else
        {
            healthRegeneration = false;
            invokeRegeneration = false;
            CancelInvoke("HealthRegen");
        }

        // invokeRegeneration keeps only one Invoke pending. HealthRegen clears it, so the next
        // frame schedules another tick 8–14 seconds later, since the integer Random.Range excludes
        // 15.
        if (healthRegeneration == true && invokeRegeneration == false)
        {
            invokeRegeneration = true;
            Invoke("HealthRegen", Random.Range(8,15));
        }
    }

    void HealthRegen()
    {
        // Each tick adds 3 to 9 health.
        int regenValue = Random.Range(3,10);
        player.playerHealth += regenValue;
        invokeRegeneration = false;
        print("+health");
    }
}
