/*
 * Deactivates its GameObject at Start when delay is zero, or once a positive delay counts down to
 * zero in Update.
 */
using UnityEngine;

public class DisableOnLoad : MonoBehaviour {

    public float delay;

    void Start()
    {
        if (delay == 0)
        {
            this.gameObject.SetActive(false);
            this.enabled = false;

        } 
        
    }

    void Update ()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            if (delay <= 0)
            {
                this.gameObject.SetActive(false);
                this.enabled = false;
            }
        }

	}
}
