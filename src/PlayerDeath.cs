/*
 * Plays the player's death: GetKilled starts slow motion once, swaps the skin materials to bloody
 * textures and starts DeathRoutine. DeathRoutine steps through sound, overlays, camera effects and
 * field-of-view changes, then reloads scene 0. Update eases the vignette alpha toward vignetteInt,
 * the target that the coroutine keeps changing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class PlayerDeath : MonoBehaviour {

    UnityStandardAssets.ImageEffects.Grayscale grayScale;
    BoxBlur blur;
	public AudioSource sound;
	public GUITexture wasted;
	public GUITexture vigg;
	public GUITexture vigg1;
    public GUITexture green;
	float vignetteInt;
	public bool died;
	public bool dieOnce;
    public Texture2D[] normalTextures;
    public Texture2D[] bloodyTextures;
    public Material[] skinMaterials;

	// Use this for initialization
	
	void Start ()
    {
        // Time.timeScale outlives a scene load, so the 0.1 set by GetKilled would otherwise carry
        // into the reloaded scene.
        Time.timeScale = 1;
        grayScale = Camera.main.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>();
        blur = Camera.main.GetComponent<BoxBlur>();

        // Materials and textures pair up by index, so both texture arrays need at least as many
        // entries as skinMaterials.
        for (int i = 0; i < skinMaterials.Length; i++)
        {
            skinMaterials[i].mainTexture = normalTextures[i];
        }
	}

	void Update () 
	{
		if(died == true)
		{
			Color vignetteColor = vigg.color;
			vignetteColor.a = Mathf.Lerp(vignetteColor.a, vignetteInt, 10 * Time.deltaTime);
			vigg.color = vignetteColor;
		}               
    }

    public void GetKilled()
    {
        died = true;

        // died is set on every call, but dieOnce lets only the first call start the routine.
        if (died == true && dieOnce == false) {
            dieOnce = true;

            Time.timeScale = 0.1f;

            StartCoroutine("DeathRoutine");

            for (int i = 0; i < skinMaterials.Length; i++)
            {
                skinMaterials[i].mainTexture = bloodyTextures[i];
            }
        }
    }

	IEnumerator DeathRoutine ()
	{		
		sound.Play();
		vigg.enabled = true;
        green.enabled = true;
		vignetteInt = 0.8f;
		gameObject.GetComponent<PlayerGun>().smoothFollowClip.transform.GetChild(0).GetComponent<Camera>().fieldOfView = 50;

		// WaitForSeconds counts scaled time, so at timeScale 0.1 this step lasts about 2.2 real
		// seconds.
		yield return new WaitForSeconds(0.22f);

		wasted.enabled = true;
		vigg1.enabled = true;
        green.enabled = false;
        vigg.enabled = true;
		vignetteInt = 0.5f;
        blur.enabled = true;
        grayScale.enabled = true;
		Camera.main.fieldOfView = 35;

		yield return new WaitForSeconds(0.25f);

		vignetteInt = 0.8f;

		yield return new WaitForSeconds(0.25f);

		yield return new WaitForSeconds(0.25f);

		yield return new WaitForSeconds(0.25f);

		yield return new WaitForSeconds(0.0f);
		SceneManager.LoadScene(0);
	}
}
