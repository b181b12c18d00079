/*
 * Copies targetCam's field of view to cam every second, the first time after 0.75 seconds.
 */
using UnityEngine;

public class OverlayCamera : MonoBehaviour
{
    public Camera cam;
    public Camera targetCam;

    void Start()
    {
        InvokeRepeating("Tick", 0.75f, 1);
    }

    void Tick()
    {
        cam.fieldOfView = targetCam.fieldOfView;
    }

    void Update()
    {
    }
}
