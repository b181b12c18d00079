/*
 * Once a second, while the current map is outdoors and the player is not inside a house, counts
 * down separate wind and bird timers. When a timer runs out, it spawns a prefab near the player
 * and destroys that object after a fixed lifetime. Within one block of map coordinates, the frosty
 * wind prefab replaces the normal wind.
 */
using UnityEngine;

public class EnvironmentEffects : MonoBehaviour
{
    public static EnvironmentEffects instance;

    public GameObject prefab_wind;

    public float windTimer;
    public float windFrequency;

    public GameObject prefab_bird;

    public float birdTimer;
    public float birdFrequency;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        windFrequency = 5f;
        birdFrequency = 5f;
        InvokeRepeating("Tick", 1, 1);
    }

    private void Wind()
    {
        // The timers count ticks, one per second, so a frequency of 5 means one spawn every 5
        // qualifying ticks. A timer starting at 0 spawns on the first tick.
        windTimer--;

        if (windTimer <= 0)
        {
            windTimer = windFrequency;

            Vector2 mapPos = JalvetraRuntimeUtils.GetMapPos();
            // Map coordinates x 21–24 and y 14–16, both inclusive, select the frosty wind.
            if (mapPos.x >= 21 && mapPos.x <= 24 && mapPos.y >= 14 && mapPos.y <= 16)
            {
                //frosty wind
                Vector3 test = OpenWorldLoader.instance.player.position + new Vector3(UnityEngine.Random.Range(-20, 20), 0, UnityEngine.Random.Range(-20, 20));

                // The integer Range gives x and z offsets from -20 to 19. When no grid node is
                // found, nothing spawns, but the timer has already been reset.
                Vector3? o = FenreTo.RayCasterGrid.instance.FindNearestNode(test);
                if (o.HasValue)
                {
                    Destroy(Instantiate(Resources.Load<GameObject>("EnvironmentEffects/FrostyWind"), o.Value, Quaternion.Euler(0, 45, 0)), 10);
                }
            }
            else
            {
                //wind
                Vector3 test = OpenWorldLoader.instance.player.position + new Vector3(UnityEngine.Random.Range(-20, 20), 0, UnityEngine.Random.Range(-20, 20));

                Vector3? o = FenreTo.RayCasterGrid.instance.FindNearestNode(test);
                if (o.HasValue)
                {
                    Destroy(Instantiate(Resources.Load<GameObject>("EnvironmentEffects/Wind"), o.Value, Quaternion.Euler(0, 45, 0)), 10);
                }
            }
        }
    }

    private void Bird()
    {
        birdTimer--;

        if(birdTimer <= 0)
        {
            birdTimer = birdFrequency;

            // The bird prefab is loaded only on first use.
            if (prefab_bird == null)
            {
                prefab_bird = Resources.Load<GameObject>("EnvironmentEffects/Bird");
            }

            Vector3 pos = OpenWorldLoader.instance.player.transform.position;

            // Rejection sampling: pos starts at the player, so the loop always runs at least once.
            // It repeats until the point is at least 20 units away, with the 8–9 unit height
            // counting toward that distance.
            while(Vector3.Distance(OpenWorldLoader.instance.player.transform.position, pos) < 20)
            {
                pos = OpenWorldLoader.instance.player.transform.position + new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(8, 10), UnityEngine.Random.Range(-50, 50));
            }

            Destroy(Instantiate(prefab_bird, pos, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0)), 50);
        }
    }

    private void Tick()
    {
        // currentMap stays null until EnvironmentAreaHandler has applied an area, so no effects
        // spawn before then.
        if (EnvironmentAreaHandler.instance.currentMap != null)
        {
            if(EnvironmentAreaHandler.instance.currentMap.indoors == false && HouseHandler.instance.PositionIsInHouse(OpenWorldLoader.instance.player.position) == false)
            {
                Bird();
                Wind();
            }
        }
    }
}
