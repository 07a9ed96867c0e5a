/*
 * Disables this object's BloomOptimized effect unless the saved BloomFX value equals 1, and shakes
 * on demand: HardShake sets a flag for the given seconds, while every frame animator layer 3 eases
 * toward weight 1 or 0.
 */
using UnityEngine;
using System.Collections;

public class PlayerCamAnim : MonoBehaviour {
	public Animator _camAnim;
	private bool shakeCam;
	// Use this for initialization
	void Start () {
	
		if (PlayerPrefs.HasKey("BloomFX")){
			if (PlayerPrefs.GetInt("BloomFX") != 1){
				GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false;
			}
		}else{
			GetComponent<UnityStandardAssets.ImageEffects.BloomOptimized>().enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
		HardShaking();
	}
	
	public void HardShake(float _duration){
		StartCoroutine(HardShakes(_duration));
	}
	
	void HardShaking(){
		if (shakeCam){
			// At 8 per second, the weight rises from 0 to 1 in 0.125 seconds.
			_camAnim.SetLayerWeight(3, Mathf.MoveTowards(_camAnim.GetLayerWeight(3), 1,  8 *  Time.deltaTime));
		}
		else{
			_camAnim.SetLayerWeight(3, Mathf.MoveTowards(_camAnim.GetLayerWeight(3), 0,  8 *  Time.deltaTime));
		}
	}
	
	IEnumerator HardShakes(float _duration){
		shakeCam = true;
		yield return new WaitForSeconds(_duration);
		shakeCam = false;
	}
}
