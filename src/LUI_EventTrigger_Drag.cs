/*
 * Forwards Unity drag events on this object to the startDrag, duringDrag and endDrag callbacks,
 * passing each the shared vars array. Begin and end react only to the left mouse button, while
 * drag fires for any button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LUI;
using System;
 

public class LUI_EventTrigger_Drag : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Action<object[]> startDrag;
    public Action<object[]> endDrag;
    public Action<object[]> duringDrag;
    public object[] vars;

    public void OnDrag(PointerEventData eventData)
    {
        Debug.Log("OnDrag");
        if (duringDrag != null) duringDrag(vars);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // startDrag is called without a null check, so it must be assigned before any
            // left-button drag begins.
            startDrag(vars);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("OnEndDrag");

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            endDrag(vars);
        }
    }

    /// <summary>
    /// This overload lets other code end a drag directly, with no button test. endDrag must be
    /// assigned first.
    /// </summary>
    public void OnEndDrag()
    {
        Debug.Log("OnEndDrag2");
        endDrag(vars);
    }
}
