using UnityEngine;

/// <summary>
/// Root of the weather effects (the "WeatherController" prefab). The effects stay around the
/// target: the game camera, or the free camera while that is on.
/// </summary>
public class WeatherController : MonoBehaviour
{
    public static WeatherController instance;

    public Transform target;

    void Awake()
    {
        instance = this;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
