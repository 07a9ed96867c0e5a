// Stand-in for the Standard Assets image effects the scripts name (UnityStandardAssets.ImageEffects):
// plain behaviours; ImageEffectBase makes its material from its shader.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        Material m_Material;

        protected Material material => m_Material ?? (m_Material = new Material(shader));
    }

    public class Grayscale : ImageEffectBase { }

    public class BloomOptimized : MonoBehaviour { }
}
