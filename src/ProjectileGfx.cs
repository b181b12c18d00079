/*
 * Detaches a visual effect from its parent at start, then copies the former parent's position plus
 * the original local offset, and its rotation, every frame. Once that parent is destroyed, the
 * effect fades its audio sources and lights toward zero and destroys itself after deathTimer
 * seconds, which defaults to one second when left at 0.
 */
using UnityEngine;

public class ProjectileGfx : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public float deathTimer;

    // Use this for initialization
    void Start () {
        offset = transform.localPosition;
        target = transform.parent;
        // The parent must be read before this call; unparenting lets the effect outlive it, and
        // the offset is then added unrotated in world space.
        transform.SetParent(null);
        if (deathTimer == 0)
            deathTimer = 1f;
    }
	
	// Update is called once per frame
	void Update () {
        if (target != null)
        {
            transform.position = target.transform.position + offset;
            transform.rotation = target.transform.rotation;
        } else
        {
            deathTimer -= 1 * Time.deltaTime;
            // fade out sounds
            foreach (AudioSource a in GetComponents<AudioSource>())
            {
                a.volume = Mathf.Lerp(a.volume, 0, 5 * Time.deltaTime);
            }
            foreach (Light l in GetComponents<Light>())
            {
                l.intensity = Mathf.Lerp(l.intensity, 0, 5 * Time.deltaTime);
            }
            if (deathTimer <= 0)
                Destroy(gameObject);
        }
	}
}
