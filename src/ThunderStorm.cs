/*
 * While the inherited active flag is set, strikes lightning at a random point around this object,
 * with a random wait between strikes. Start detaches the lightning object to the scene root. Each
 * strike moves it, plays its particles, sets both the light and the fade start to lightIntensity,
 * and plays one of three sounds there.
 */
using EpicToonFX;
using System.Collections.Generic;
using UnityEngine;

public class ThunderStorm : WeatherEffect
{
    public float minfrequency = 1;
    public float maxfrequency = 5;
    public float timer = 0f;
    public GameObject lightning;
    public float range = 15;
    public float height = 0;
    public float lightIntensity= 3f;

    /// <summary>
    /// Detaching puts the strike position in world space and keeps it independent of this object's
    /// transform.
    /// </summary>
    public override void Start()
    {
        lightning.transform.SetParent(null);
        base.Start();
    }


    public override void Update()
    {
        if (active)
        {
            timer -= Time.deltaTime;

            if(timer < 0)
            {
                // The next wait is drawn from minfrequency to maxfrequency seconds, so with the
                // defaults there are 1 to 5 seconds between strikes.
                timer = Random.Range(minfrequency, maxfrequency);

                lightning.transform.position = transform.position + new Vector3(Random.Range(-range, range), height, Random.Range(-range, range));
                lightning.GetComponent<ParticleSystem>().Play();
                lightning.GetComponentInChildren<Light>().intensity = lightIntensity;
                lightning.GetComponentInChildren<ETFXLightFade>().initIntensity = lightIntensity;

                AudioHandler.instance.PlaySound(Utils.PickRandomIntFromList(new List<int>(){
                    610,
                    611, 
                    612}), lightning.transform.position, 50);
            }
        }

        base.Update();
    }

}
