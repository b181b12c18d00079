using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SetRandomYRotation : MonoBehaviour
{
    

    // Use this for initialization
    void Start()
    {
        // The integer overload of Range gives whole degrees from 0 to 359.
        transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
