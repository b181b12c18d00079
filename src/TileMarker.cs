/*
 * Runs in the editor as well, placing the first child renderer's object on the center of the tile
 * under this transform. Example: x 3.7 floors to 3 plus 0.5, giving 3.5, and x −0.2 gives −0.5. In
 * play mode it snaps once, then disables itself and deactivates its object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TileMarker : MonoBehaviour
{
    public Transform marker;

    void Start()
    {

    }

    void Update()
    {
        if (marker==null)
        {
            marker = GetComponentInChildren<Renderer>().gameObject.transform;
        }
        marker.transform.position = new Vector3(Mathf.Floor(transform.position.x) + 0.5f, transform.position.y, Mathf.Floor(transform.position.z) + 0.5f);
        marker.transform.rotation = Quaternion.identity;
        if (Application.isPlaying)
        {
            marker.transform.position = new Vector3(Mathf.Floor(transform.position.x) + 0.5f, transform.position.y, Mathf.Floor(transform.position.z) + 0.5f);
            this.enabled = false;
            this.gameObject.SetActive(false);
        }
    }
}
