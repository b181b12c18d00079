/*
 * Sets the shared CBUI text shadow color at start; Add creates a named child GameObject that
 * carries the given component type.
 */
using UnityEngine;
using LUI;

public class UI_CBUI : MonoBehaviour
{
    void Start()
    {
        CBUI.instance.textShadowColor = new Color(0.13333333f, 0.11372549f, 0.09803922f);
    }

    void Add(System.Type c)
    {
        GameObject newObject = new GameObject(c.ToString(), c);
        newObject.transform.SetParent(transform);
    }

    void Update()
    {
        
    }
}
