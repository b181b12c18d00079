/*
 * Drives a Light's intensity from an AnimationCurve sampled over time seconds and scaled by
 * intensity, also in edit mode when playInEditor is set; entering play mode turns playback on.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleLightAnimation : MonoBehaviour
{
    public AnimationCurve curve;
    public bool loop;
    public float time = 1;
    public bool playInEditor;
    public float timer;
    public float intensity = 1;
    public Light _l;
    // Start is called before the first frame update
    void Start()
    {
        if (Application.isPlaying)
        {
            playInEditor = true;
        }
        timer = 0;
    }
    private void Awake()
    {
        _l = GetComponent<Light>();
        _l.intensity = curve.Evaluate(0);
    }

    // Update is called once per frame
    void Update()
    {
        if (playInEditor) {
            timer += Time.deltaTime;
            if (timer > time)
            {
                // Without loop the timer runs past time, so the curve is sampled beyond 1, where
                // its post-wrap mode decides the value.
                if (loop)
                {
                    timer = 0;
                }
            }
            _l.intensity = (curve.Evaluate(timer / time) * intensity);
        }
    }
}
