/*
 * Runs one drag at a time for LUI rects and finds what the drag was dropped on. StartDrag saves
 * the rect's parent and local position, moves it under the main canvas with a centred pivot, and
 * turns off its image raycasting. Update then keeps the rect under the cursor and on screen.
 * EndDrag raycasts the canvas and returns the first hit carrying LUI_DragToArea, while ResetDrag
 * puts the rect back where it started. The static instance is set in Awake, and CBUI.instance must
 * exist before a drag starts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace LUI
{
    public class LUI_DragHandler : MonoBehaviour
    {
        public static LUI_DragHandler instance;

        private void Awake() { instance = this; }
        void Start()
        {

        }
        public Vector2 dragStartPosition;

        public LUIRect draggingRect;
        public Transform dragStartParent;
        public bool dragging;
        public bool draggingRectRaycast;

        public bool IsDragging()
        {
            return dragging;
        }
        List<LUI_EventTrigger_Drag> dragTriggers = new List<LUI_EventTrigger_Drag>();

        public void StartDrag(LUIRect d)
        {
            Debug.Log("StartDrag");
            // A rect left over from a finished drag is dropped here so the ResetDrag below does
            // not move it. During an active drag, the current rect is sent back first.
            if (!dragging) draggingRect = null;
            ResetDrag();
            // Recorded after the reset so that the next ResetDrag fires OnEndDrag on this drag's
            // trigger.
            dragTriggers.Add(d.spawnedObject.GetComponent<LUI_EventTrigger_Drag>());
            if (d is LUI_Image)
            {
                LUI_Image i = (LUI_Image)d;
                // The image's own raycast setting is saved so EndDrag can restore it. With
                // raycasting off, the dragged image does not hide the drop target from the raycast
                // in EndDrag.
                draggingRectRaycast = i.image.raycastTarget;
                i.RaycastImage(false);
            }
            else
            {
                draggingRectRaycast = false;
            }

            dragging = true;
            draggingRect = d;
            // Saved before reparenting, since ResetDrag needs the original parent and local
            // position.
            dragStartParent = draggingRect.spawnedObject.transform.parent;
            dragStartPosition = draggingRect.spawnedObject.transform.localPosition;
            draggingRect.SetPivot(Position.center);
            // Taking the rect out of its container lets it follow the cursor across the whole
            // canvas.
            draggingRect.SetParent(CBUI.instance.canvas.transform);

            if (AudioHandler.instance != null)
            {
                AudioHandler.instance.Play2DSound(0);
            }
        }

        public GameObject EndDrag()
        {
            Debug.Log("EndDrag");
            if (AudioHandler.instance != null)
            {
                AudioHandler.instance.Play2DSound(0);
            }
            
            dragging = false;
            // Cleared without calling OnEndDrag, unlike ResetDrag.
            dragTriggers.Clear();
            if (draggingRect != null)
            {
                draggingRect.SetPivot(Position.topLeft);


                LUI_RayCaster raycaster = CBUI.instance.canvas.GetComponent<LUI_RayCaster>();
                List<RaycastResult> results = raycaster.RayCastAll();
                GameObject hitObject = null;
                foreach (RaycastResult r in results)
                {
                    // Hits are checked in the raycaster's result order. The first one with
                    // LUI_DragToArea that is not the dragged object itself wins.
                    if (r.gameObject.GetComponent<LUI_DragToArea>() != null && !r.gameObject.Equals(draggingRect.spawnedObject))
                    {

                        Debug.Log("Found raycast " + r.gameObject.name);
                        hitObject = r.gameObject;
                        break;
                    }    
                }

                if (draggingRect is LUI_Image)
                {
                    LUI_Image i = (LUI_Image)draggingRect;
                    i.RaycastImage(draggingRectRaycast);
                }                
                // The rect stays under the canvas here. Moving it back is left to ResetDrag.
                return hitObject;
            }
            return null;
        }

       
        public void ResetDrag()
        {
            // Every recorded trigger gets OnEndDrag before the list is emptied.
            foreach (LUI_EventTrigger_Drag i in dragTriggers)
            {
                i.OnEndDrag();
            }
            dragTriggers.Clear();
            if (draggingRect != null)
            {
                if (dragStartParent != null)
                {
                    draggingRect.SetParent(dragStartParent);
                    draggingRect.spawnedObject.transform.localPosition = instance.dragStartPosition;
                }
            }
        }

        void Update()
        {
            // Each frame of a drag, the rect jumps to the cursor and is then pulled back inside
            // the screen.
            if (draggingRect != null && IsDragging())
            {
                draggingRect.FollowCursor();
                draggingRect.ClampRectToScreen();
            }
        }
    }
}
