/*
 * Lets a user pick one of the core's layout rects by hovering over it with the mouse while Left
 * Control is held and the debugger is active. Awake publishes the component as the static
 * instance. Start asks the core to set up, then adds a "Debug" container holding an empty text
 * element. Update then scans the core's rect list each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LUI;

public class LUI_Debugger : MonoBehaviour
{
    public bool active;
    public static LUI_Debugger instance;
    public LUIRect activeRect;
    LUIRect container;
    LUI_Text text_info;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        active = false;
        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("Debug");
        text_info = LUI.LUI_Core.AddText(TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(500, 500), container, "");

    }

    void Update()
    {
        if (active)
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                var mouseResults = LUI_RayCaster.instance.RayCastAll();
                foreach (RaycastResult result in mouseResults)
                {
                }
            }

            if (Input.GetKey(KeyCode.LeftControl))
            {
                foreach (var rect in LUI_Core.instance.rects)
                {
                    if (rect != null)
                    {
                        if (rect.spawnedObject != null)
                        {
                            if (rect.spawnedObject.activeInHierarchy)
                            {
                                // The rect's absolute position is compared with the mouse
                                // position, and the loop does not stop at a match. When several
                                // active rects lie within 100, the last one in list order becomes
                                // activeRect.
                                if (Vector2.Distance(rect.GetAbsolutePosition(), new Vector2(Input.mousePosition.x, Input.mousePosition.y)) < 100f)
                                {
                                    activeRect = rect;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
