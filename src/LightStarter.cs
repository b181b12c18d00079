/*
 * Fades a light up from zero to targetIntensity at speed units per second.
 */
using UnityEngine;

public class LightStarter : MonoBehaviour
{


    private Light Light;
    public float targetIntensity;
    public float speed;

    void Start()
    {
        Light = GetComponent<Light>();

        Light.intensity = 0;

    }

    void Update()
    {
        Light.intensity = Mathf.MoveTowards(Light.intensity, targetIntensity, speed * Time.deltaTime);
    }
}
