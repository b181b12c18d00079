// Stand-in for EpicToonFX's light fade effect: plain, keeps its values.
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXLightFade : MonoBehaviour
    {
        public float initIntensity;
    }
}
