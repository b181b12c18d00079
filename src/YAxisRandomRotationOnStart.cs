/*
 * Gives the object a random whole-degree yaw from 0 to 359.
 */
using UnityEngine;

public class YAxisRandomRotationOnStart : MonoBehaviour
{
    void Start()
    {
        transform.rotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
    }
    void Update()
    {

    }
}
