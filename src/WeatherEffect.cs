/*
 * Runs a looping weather particle and audio effect tied to the map it was placed on. Start records
 * that position and starts both sources silent, and each Update compares its map with the player's
 * to set active. While active, the emission rate and volumes ease toward their targets and the
 * object sits on the player; while inactive they ease to zero, faster when the current map is
 * indoors. A speed-up multiplier scales only the volume easing, never the particle rate.
 */
using UnityEngine;

public class WeatherEffect : MonoBehaviour
{
    public Vector3 startPos;

    public ParticleSystem ps;
    public AudioSource audioSource, audioSource_indoors;
    public bool followPlayer = true;

    public float rateSpeed = 1, volumeSpeed = .1f;
    public float maxVolume, maxRate;
    public float speedUpTimer, speedUpMultiplier;
    float rate;

    public bool active;

    public virtual void Start()
    {
        if (audioSource != null)
        {
            audioSource.volume = 0;
            audioSource.Play();
            audioSource.loop = true;
        }
        if (audioSource_indoors != null)
        {
            audioSource_indoors.volume = 0;
            audioSource_indoors.Play();
            audioSource_indoors.loop = true;
        }

        // Volumes start at 0, so for the first 3 seconds they ease in 20 times faster: volumeSpeed
        // 0.1 with a world multiplier of 1 gives 2 per second, reaching a maxVolume of 0.5 in a
        // quarter second.
        speedUpTimer = 3;
        speedUpMultiplier = 20;

        // The placement position decides the map, since the object is later moved onto the player.
        startPos = transform.position;
    }

    public virtual void Update()
    {
        if (Player.instance == null)
            return;

        var playerTr = OpenWorldLoader.instance.player.transform;

        // Active only while the player is on the same map as startPos, re-evaluated every frame.
        if (Utils.GetMapPos(startPos) != Utils.GetMapPos(playerTr.position))
        {
            active = false;
        }
        else
        {
            active = true;
        }

        if (speedUpTimer > 0)
        {
            speedUpTimer -= Time.deltaTime;
            // When the countdown expires, volume easing drops back to normal speed.
            if (speedUpTimer <= 0)
            {
                speedUpMultiplier = 1;
            }
        }

        if (active)
        {
            if (ps != null)
            {
                //acive
                rate = Mathf.MoveTowards(rate, maxRate, rateSpeed * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime);
                var em = ps.emission;
                em.enabled = true;
                em.rateOverTime = rate;
            }
            if(AudioHandler.instance.currentAmbience == 4)
            {
                // Refreshed every frame while ambience is 4, so the 30x boost lasts until 3
                // seconds after the ambience changes.
                speedUpTimer = 3;
                speedUpMultiplier = 30;
                //indoors fast
                if(audioSource_indoors != null)
                {
                    // Targets 1 rather than maxVolume, while the outdoor source below fades at a
                    // fifth of this speed.
                    audioSource_indoors.volume = (Mathf.MoveTowards(audioSource_indoors.volume, 1, volumeSpeed * speedUpMultiplier * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime));
                }
                if(audioSource != null)
                {
                    audioSource.volume = (Mathf.MoveTowards(audioSource.volume, 0, volumeSpeed * .2f * speedUpMultiplier * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime));
                }
            }
            else
            {
                if (audioSource_indoors != null)
                {
                    audioSource_indoors.volume = (Mathf.MoveTowards(audioSource_indoors.volume, 0, volumeSpeed * .2f * speedUpMultiplier * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime));
                }
                if (audioSource != null)
                {
                    audioSource.volume = (Mathf.MoveTowards(audioSource.volume, maxVolume, volumeSpeed * speedUpMultiplier * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime));
                }
            }


            // Active effects always follow the player; followPlayer only matters while inactive.
            transform.position = playerTr.position;
        }
        else
        {
            if (ps != null)
            {
                //inactive
                if (EnvironmentAreaHandler.instance.currentMap.indoors)
                {
                    // Indoors the emission drains 30 times faster; emission stays enabled with a
                    // falling rate rather than being switched off.
                    rate = Mathf.MoveTowards(rate, 0, rateSpeed * EnvironmentAreaHandler.instance.speedMultiplier * 30 * Time.deltaTime);
                }
                else
                {
                    rate = Mathf.MoveTowards(rate, 0, rateSpeed * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime);
                }
                var em = ps.emission;
                em.enabled = true;
                em.rateOverTime = rate;
            }

            if (audioSource_indoors != null)
            {
                if (EnvironmentAreaHandler.instance.currentMap.indoors)
                {
                    // The same 8x faster indoor fade applies to both sources.
                    audioSource_indoors.volume = (Mathf.MoveTowards(audioSource_indoors.volume, 0, volumeSpeed * EnvironmentAreaHandler.instance.speedMultiplier * 8 * Time.deltaTime));
                }
                else
                {
                    audioSource_indoors.volume = (Mathf.MoveTowards(audioSource_indoors.volume, 0, volumeSpeed * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime));
                }

            }

            if (audioSource != null)
            {
                if (EnvironmentAreaHandler.instance.currentMap.indoors)
                {
                    audioSource.volume = (Mathf.MoveTowards(audioSource.volume, 0, volumeSpeed * EnvironmentAreaHandler.instance.speedMultiplier * 8 * Time.deltaTime));
                }
                else
                {
                    audioSource.volume = (Mathf.MoveTowards(audioSource.volume, 0, volumeSpeed * EnvironmentAreaHandler.instance.speedMultiplier * Time.deltaTime));
                }
            }

            if (followPlayer)
            {
                transform.position = playerTr.position;
            }
        }
    }
}
