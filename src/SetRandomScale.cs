using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SetRandomScale : MonoBehaviour
{

    public float min = 1;
    public float max = 1;

    // Use this for initialization
    void Start()
    {
        // With the default min = max = 1 the scale stays 1; set both in the inspector to vary it.
        float rScale = UnityEngine.Random.Range(min, max); 
        transform.localScale = new Vector3(rScale, rScale, rScale);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
