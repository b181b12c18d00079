/*
 * Every 0.1 seconds, after a 0.25-second wait, hides the particle system while the object moved
 * over 0.1 units since the last check, and restores startRate emission when it stands still.
 */
using UnityEngine;

public class DisableParticleSystemWhenMoving : MonoBehaviour {
    public ParticleSystem ps;
    public float targetRate;
    public float rateSpeed;

    public float startRate;
    Vector3 previousPos;

    public void Start()
    {
        ps = this.GetComponent<ParticleSystem>();
        this.InvokeRepeating("Check", 0.25f, 0.1f);
    }

    void OnDestroy()
    {
        this.CancelInvoke();
    }
    
    void Check()
    {
        if (Vector3.Distance(transform.position, previousPos) > 0.1f)
        {
            targetRate = 0f;
            ps.gameObject.SetActive(false);
        } else
        {
            targetRate = startRate;
            ps.gameObject.SetActive(true);
        }

        var e = ps.emission;
        e.enabled = true;
        e.rateOverTime = targetRate;

        // Stored last so the next check measures movement over one interval.
        previousPos = transform.position;
    }
}
