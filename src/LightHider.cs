/*
 * Fades a light in or out according to a condition string and switches it off beyond maxRange from
 * the player. Conditions are rechecked more often the closer the player is, and intensity eases
 * toward the target each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightHider : MonoBehaviour
{
    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    private float startIntensity;

    [SerializeField] private float maxRange = 40f; 
    [SerializeField] private float closestCheckInterval = 0.1f; 
    [SerializeField] private float farthestCheckInterval = 2f; 
    [SerializeField] private float intensityMoveSpeed = 5f; 
    private float targetIntensity;


    private float nextCheckTime; 
    private Light _light;

    void Start()
    {
        generatedChecks = CBActions.instance.CreateCBChecks(checks);
        _light = GetComponent<Light>();
        startIntensity = _light.intensity;
        targetIntensity = startIntensity; 
        Check();
    }

    void Update()
    {
        float distance = Vector3.Distance(transform.position, OpenWorldLoader.instance.player.position);


        if (distance > maxRange)
        {
            if (_light.enabled)
            {
                _light.enabled = false;
                _light.intensity = 0;
            }

            // Keeps pushing the next check back while out of range; on re-entry the intensity
            // ramps up from 0.
            nextCheckTime = Time.time + farthestCheckInterval;
            return;
        }


        if (!_light.enabled)
        {
            _light.enabled = true;
        }


        if (Time.time >= nextCheckTime)
        {
            Check();

            // Example: at 20 units with maxRange 40, t is 0.5 and the next check comes after
            // Lerp(0.1, 2, 0.5) = 1.05 seconds.
            float t = Mathf.Clamp01(distance / maxRange);
            float timeUntilNextCheck = Mathf.Lerp(closestCheckInterval, farthestCheckInterval, t);
            nextCheckTime = Time.time + timeUntilNextCheck;
        }

        _light.intensity = Mathf.MoveTowards(_light.intensity, targetIntensity, intensityMoveSpeed * Time.deltaTime);
    }


    public string checks;

    void Check()
    {
        // The selected object points at this light only while the checks run and is cleared
        // afterwards.
        CBActions.instance.selectedObject = this.gameObject;
        if (CBActions.instance.CheckCBChecks(generatedChecks, this))
        {
            targetIntensity = startIntensity;
        }
        else
        {
            targetIntensity = 0;
        }
        CBActions.instance.selectedObject = null;
    }
}
