/*
 * Raycasts the UI under the current mouse position through the assigned GraphicRaycaster and
 * returns every hit. Awake stores the single instance that callers use.
 */
using LUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LUI_RayCaster : MonoBehaviour
{
    public static LUI_RayCaster instance;
    public GraphicRaycaster m_Raycaster;
    PointerEventData m_PointerEventData;
    public EventSystem m_EventSystem;

    public void Awake()
    {
        instance = this;
    }
    void Start()
    {
        
    }

    public List<RaycastResult> RayCastAll()
    {
        // A new event data object is built on each call, so the field only keeps the last query.
        m_PointerEventData = new PointerEventData(m_EventSystem);
        m_PointerEventData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();

        m_Raycaster.Raycast(m_PointerEventData, results);
        return results;
    }
}
