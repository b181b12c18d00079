using UnityEngine;

/// <summary>
/// Applies the set local position and Euler rotation once, relative to the parent.
/// </summary>
public class LocalPosRot : MonoBehaviour
{

    public Vector3 pos;
    public Vector3 rot;
    // Start is called before the first frame update
    void Start()
    {
        transform.localPosition = pos;
        transform.localRotation = Quaternion.Euler(rot);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
