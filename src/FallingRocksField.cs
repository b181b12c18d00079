/*
 * While Utils.ColliderContainsPoint is true for this transform, spawns rocksPrefab every frequency
 * seconds at a random point snapped to the nearest RayCasterGrid node, and destroys each copy
 * after 6 seconds.
 */
using UnityEngine;

public class FallingRocksField : MonoBehaviour
{
    public float frequency = 1f;
    private float timer;
    
    public GameObject rocksPrefab;

    void Start()
    {
        
    }

    void Update()
    {
        if(Utils.ColliderContainsPoint(this.transform))
        {
            // The timer starts at 0, so the first spawn happens on the first qualifying frame.
            timer -= Time.deltaTime;

            if(timer <= 0f)
            {
                timer = frequency;

                Vector3 pos = Utils.RandomPointInBounds(this.transform);
                pos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(pos);
                
                Destroy(Instantiate(rocksPrefab, pos, Quaternion.identity), 6f);
            }
        }
    }
}
