/*
 * In play mode, activates the child named Build if it exists.
 */
using UnityEngine;

public class Editor_TurboPather : MonoBehaviour
{
    private void Start()
    {
        if (Application.isPlaying && transform.Find("Build") != null) transform.Find("Build").gameObject.SetActive(true);
    }
}
