using UnityEngine;

[ExecuteInEditMode]
public class CustomImageEffect : MonoBehaviour {
public Material EffectMaterial;
void OnRenderImage (RenderTexture src, RenderTexture dst) {
// Without a material, the frame is passed through unchanged.
if (EffectMaterial != null){
Graphics.Blit (src, dst, EffectMaterial);
} else {
Graphics.Blit (src, dst);
}
}
}
