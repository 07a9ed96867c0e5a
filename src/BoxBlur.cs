using UnityEngine;

[ExecuteInEditMode]
public class BoxBlur : MonoBehaviour {

public Material BlurMaterial; 

// greater than 0, but usually never greater than 10

[Range(0, 10)]
public int Iterations; 
//  0 means no downsample. 1 = half screen size, 2 = quarter, 3 = one eighth...

[Range(0, 4)]
public int DownRes; 

void OnRenderImage(RenderTexture src, RenderTexture dst) {
// Each step halves the size: a width of 1920 with DownRes 2 gives 480.
int width = src.width >> DownRes;
int height = src.height >> DownRes;
// For box blur, we use one rendertexture
RenderTexture interpolationBuffer = RenderTexture.GetTemporary(width, height);
// With Iterations at 0, the downsampled copy goes straight to dst.
Graphics.Blit(src, interpolationBuffer);
// We pass our renderTexture through the box blur multiple times until we get our desired blur
for(int i = 0; i < Iterations; i++) {
// This render buffer will be our canvas for writing down pixels
RenderTexture renderBuffer = RenderTexture.GetTemporary(width, height); 
// This shader pass should implement a box blur
Graphics.Blit(interpolationBuffer, renderBuffer, BlurMaterial);
// We release the pass because we don't need it anymore. We shift
// next pass through by one render buffer
RenderTexture.ReleaseTemporary(interpolationBuffer);
// The previous buffer is released before it is replaced, so only one temporary texture is held
// between passes.
interpolationBuffer = renderBuffer;
}
Graphics.Blit(interpolationBuffer, dst);
// release the last pass so we don't cause memory leaks
RenderTexture.ReleaseTemporary(interpolationBuffer);
}
}
