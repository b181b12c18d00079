using UnityEngine;

namespace Scripts
{
    /// <summary>
    /// The tailoring machine: while running with wool in it and a working refiner, it turns one
    /// wool into one piece of clothing every 10 seconds, up to 50 ready pieces.
    /// </summary>
    public class TailoringMachineHandler : MonoBehaviour
    {
        public bool active;
        public bool filterBroke;
        public float makeClothesTimer = 10f;
        public int wool;
        public int readyClothes;

        public int GetWoolAmount()
        {
            return wool;
        }

        public int GetReadyClothesAmount()
        {
            return readyClothes;
        }

        void Update()
        {
            if (!active || filterBroke || wool <= 0 || readyClothes >= 50) return;
            makeClothesTimer -= Time.deltaTime;
            if (makeClothesTimer <= 0)
            {
                wool--;
                readyClothes++;
                makeClothesTimer = 10f;
            }
        }
    }
}
