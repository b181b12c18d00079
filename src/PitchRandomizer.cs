/*
 * Scales the AudioSource pitch once by a random factor; the default 10 gives a factor between 0.9
 * and 1.1.
 */
using UnityEngine;

public class PitchRandomizer : MonoBehaviour
{
    public float randomPercent = 10;

    void Start()
    {
        transform.GetComponent<AudioSource>().pitch *= 1 + Random.Range(-randomPercent / 100, randomPercent / 100);
    }
}
