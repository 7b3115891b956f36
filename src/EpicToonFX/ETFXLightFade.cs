/*
 * Fades the Light on this object in a straight line from its starting intensity to zero over life
 * seconds. When killAfterLife is set, it then removes the Light component.
 */
using UnityEngine;


namespace EpicToonFX
{
    public class ETFXLightFade : MonoBehaviour
    {
        Light li;
        float initIntensity;
        [Header("Seconds to dim the light")] public float life = 0.2f;
        public bool killAfterLife = true;

        void Start()
        {
            if (gameObject.GetComponent<Light>())
            {
                li = gameObject.GetComponent<Light>();
                initIntensity = li.intensity;
            }
            else
            {
                print("No light object found on " + gameObject.name);
            }
        }

        void Update()
        {
            if (gameObject.GetComponent<Light>())
            {
                // Each frame takes away the same share of the starting intensity, so the light
                // reaches zero after life seconds. With life 0.2 at 60 fps, each frame removes
                // about 8.3%.
                li.intensity -= initIntensity * (Time.deltaTime / life);

                if (killAfterLife && li.intensity <= 0)
                {
                    Destroy(gameObject.GetComponent<Light>());
                }
            }
        }
    }
}
