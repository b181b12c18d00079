/*
 * Turns emission of all child particle systems on or off based on the checks string. Start parses
 * the checks once and records each system's constant emission rate. It then evaluates the checks
 * every 0.1 s: when they pass, the recorded rates are restored, and when they fail, every rate is
 * set to zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemHider : MonoBehaviour
{
    public ParticleSystem[] particleSystems;
    public float[] rates;

    public float targetRate;


    public string checks;

    public bool updatePathsOnEnable;

    public float rateSpeed;
    public float startRate;

    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

    public void Start()
    {
        generatedChecks = CBActions.instance.CreateCBChecks(checks);

        particleSystems = GetComponentsInChildren<ParticleSystem>();
        rates = new float[particleSystems.Length];
        int i = 0;
        foreach (ParticleSystem p in particleSystems)
        {
            // Only the constant of rateOverTime is kept, so each system gets back a single
            // constant rate when it is restored.
            rates[i] = p.emission.rateOverTime.constant;
            i++;
        }

        InvokeRepeating("Check", 0.25f, 0.1f);
    }

    private void OnDestroy()
    {
        // Stops the repeating Check once the object is destroyed.
        CancelInvoke();
    }

    void Check()
    {
        // The checks are evaluated against this object, and the selection is cleared again
        // afterwards.
        CBActions.instance.selectedObject = gameObject;

        if (CBActions.instance.CheckCBChecks(generatedChecks, this))
        {
            int i = 0;
            foreach (ParticleSystem p in particleSystems)
            {
                var _emission = p.emission;
                _emission.rateOverTime = rates[i];
                i++;
            }
        }
        else
        {
            int i = 0;
            foreach (ParticleSystem p in particleSystems)
            {
                var _emission = p.emission;
                _emission.rateOverTime = 0;

                i++;
            }
        }

        CBActions.instance.selectedObject = null;
    }
}
