/*
 * Relays pointer enter and exit events to the enterAction and exitAction callbacks, each with its
 * own argument array. A callback left null is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LUI;
using System;

public class LUI_EventTrigger_MouseEnter : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Action<object[]> soundAction;
    public object[] soundActionVars;
    public Action<object[]> enterAction;
    public object[] enterVars;
    public Action<object[]> exitAction;
    public object[] exitVars;

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enterAction != null) enterAction(enterVars);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (exitAction != null) exitAction(exitVars);
    }
}
