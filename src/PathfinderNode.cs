/*
 * Deactivates its own GameObject as soon as Start runs.
 */
using UnityEngine;

public class PathfinderNode : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {

    }


}
