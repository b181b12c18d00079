/*
 * Damages a unit inside the collider's bounds and raises the spikes, checked every 0.5 seconds
 * after a 2-second delay; Update eases the spikes toward the up or down marker.
 */
using UnityEngine;

public class SpikeTrap : MonoBehaviour
{
    public Collider col;
    public Transform spikes;
    public Transform spikesUp;
    public Transform spikesDown;

    public bool spikesActive;

    public int damage = 10;

    public float speed = 10;
    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("Check", 2, 0.5f);
        col = GetComponent<Collider>();
    }

    void Check()
    {
        bool somebodyContained = false;

        foreach(Unit u in UnitHandler.instance.units)
        {
            // While raised, no unit is tested, so the next check finds nobody and lowers the
            // spikes; a unit that stays is hit every other check, once per second, and only the
            // first unit found is hit.
            if(u != null && !u.dead && !spikesActive)
            {
                if (col.bounds.Contains(u.transform.position))
                {
                    spikesActive = true;
                    somebodyContained = true;
                    AudioHandler.instance.PlaySound(926, transform.position);

                    u.TakeDamage(new DamageHandler.Damage() { damage = this.damage, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage });
                }
            }

        }

        if(!somebodyContained && spikesActive) {
            spikesActive = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (spikesActive)
        {
            spikes.position = Vector3.Slerp(spikes.position, spikesUp.position, speed * Time.deltaTime);
        }
        else
        {
            spikes.position = Vector3.Slerp(spikes.position, spikesDown.position, speed * Time.deltaTime);
        }
    }
}
