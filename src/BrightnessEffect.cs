/*
 * Each frame this copies the brightness and contrast fields onto the effect material and then
 * blits the source through it. The setters only store values, which take effect the next time a
 * frame renders.
 */
using UnityEngine;


[AddComponentMenu("Image Effects/Custom/Brightness Effect")]
[ExecuteInEditMode]
public class BrightnessEffect : UnityStandardAssets.ImageEffects.ImageEffectBase {

	[Range (0.0f, 2.0f)] public float _Brightness = 1.0f;
	[Range(0.0f, 2.0f)] public float _Contrast = 1.0f;

	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		
		material.SetFloat ("_Brightness", _Brightness);
		material.SetFloat ("_Contrast", _Contrast);
		Graphics.Blit (source, destination, this.material);
	}

	public void SetBrightness(float value){
		this._Brightness = value;
	}
	public void SetContrast(float value){
		this._Contrast = value;
	}


}
