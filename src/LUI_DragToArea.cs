/*
 * Component whose Start and Update are both empty, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using LUI;

public class LUI_DragToArea : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
