/*
 * Holds a text note; its GameObject deactivates itself on Awake.
 */
using UnityEngine;

public class EditorNote : MonoBehaviour
{
    public string text = "Hello";

    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
