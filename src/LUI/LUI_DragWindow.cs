/*
 * Builds and moves a draggable window. SetupDragWindow creates an invisible 45-unit-high drag bar
 * placed so the window is centred on the canvas. It then adds the background, a cyan title glow,
 * the title text and a close button through the bar. Pressing the bar starts a drag that records
 * where the cursor grabbed it, and UpdateDrag moves the bar to the cursor minus that offset.
 * ToggleWindow flips the active flag, builds the window with SetupWindow on first open, shows or
 * hides the bar and background, and plays a sound.
 */
using UnityEngine;

namespace LUI
{
    public class LUI_DragWindow : LUI_Window
    {
        public LUI_Image dragBar;
        public LUI_Text text_windowTitle;

        public LUIRect draggingRect;
        public bool dragging;
        public Vector2 dragOffset;
        public LUI_Button closeButton;
        public LUI_Image glow;

        public void UpdateDrag()
        {

            if (dragging)
            {
                // Screen x is clamped to [0, width-50] and y to [50, height]. For example, on a
                // 1920x1080 screen, mouse (800, 700) with offset (48, 48) gives (752, 748). The y
                // offset is added because DragWindowStart stores it negated.
                Vector2 pos = new Vector2(Mathf.Clamp(Input.mousePosition.x - dragOffset.x, 0, Screen.width - 50), Mathf.Clamp(Input.mousePosition.y + dragOffset.y, 0 + 50, Screen.height));

                draggingRect.spawnedObject.transform.position = pos;

                draggingRect.ClampRectToScreen();
            }                                     
        }

        public void SetupDragWindow(string title)
        {
            // Uses a default size of 416 by 416.
            SetupDragWindow(title, new Vector2(416, 416));
        }

        public void SetWindowSize(Vector2 size)
        {
            // The bar keeps its fixed 45-unit height and only takes the new width.
            dragBar.SetSize(size.x, 45);
            image_windowbackground.SetSize(size);
        }

        public void SetupDragWindow(string title, Vector2 size)
        {

            // The bar's top-left is placed to centre the whole window. For a 1920x1080 canvas and
            // a 416x416 window, this gives x = 960-208 = 752 and y = -540+208 = -332.
            dragBar = LUI_Core.instance.AddImage("invisible", Position.topLeft, Position.topLeft, new Vector2(CBUI.instance.GetCanvasSize().x * 0.5f - size.x * 0.5f, -CBUI.instance.GetCanvasSize().y * 0.5f + size.y * 0.5f), new Vector2(size.x, 45));           
            image_windowbackground = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(size.x, size.y), dragBar.GetParentTransform());
            // The background is made a raycast target so that it receives pointer events for the
            // LUI_ToggleWindow component added next.
            image_windowbackground.image.raycastTarget = true;
            image_windowbackground.spawnedObject.AddComponent<LUI_ToggleWindow>().dragWindow = this;
            
            //Title
            LUI_Image titleImage = LUI_Core.instance.AddImage("DefaultUI/WindowBarGlow", Position.topLeft, Position.topLeft, new Vector2(0, -3), new Vector2(0, 45), dragBar);
            // A zero-width glow is given its width by the horizontal stretch over the bar on the
            // following line.
            titleImage.SetImageColor(Color.cyan);
            titleImage.SetHorizontalStretch(0, 1);
            // A null title is shown as an empty string.
            text_windowTitle = LUI_Core.AddText(Color.white, 16, TextAnchor.MiddleCenter, Position.middleLeft, Position.middleLeft, new Vector2(0, 0), new Vector2(0, 45), dragBar.GetParentTransform(), true, title ?? "");
            text_windowTitle.SetHorizontalStretch(0, 1);

            closeButton = LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), Close, null, dragBar.GetParentTransform());
            
            AddDrag();
        }
        public void AddDrag()
        {
            // The bar passes itself as the drag variable, so DragWindowStart receives it as
            // vars[0].
            dragBar.AddDrag(DragWindowStart,DragWindowEnd,new object[] { dragBar });
            dragBar.AddClickDown(BringToFront, null);
            // ClickToBringToFront always adds a second click component. Pressing the bar therefore
            // runs both this class's BringToFront and the element's BringToTop.
            dragBar.ClickToBringToFront();
        }
        
        private void DragWindowDuring(object[] vars)
        {
            LUIRect rect = (LUIRect)vars[0];
        }

        public void DragWindowStart(object[] vars)
        {
            dragging = true;
            draggingRect = (LUIRect)vars[0];

            // The mouse is converted to canvas units measured from the top-left, with y negative
            // going down. For example, with canvas and screen both 1920x1080 and the mouse at
            // (800, 700), scale_x = 800 and scale_y = -380.
            float scale_x = (Input.mousePosition.x / Screen.width) * CBUI.instance.canvasRect.sizeDelta.x;
            float scale_y = ((Input.mousePosition.y - Screen.height) / Screen.height) * CBUI.instance.canvasRect.sizeDelta.y;

            // This is the grab point relative to the bar, converted back to screen pixels with y
            // negated. For a bar at (752, -332), the offset is (800-752, -(-380+332)) = (48, 48).
            dragOffset = new Vector2((scale_x - draggingRect.GetPosition().x) / CBUI.instance.canvasRect.sizeDelta.x * Screen.width,  -(scale_y - draggingRect.GetPosition().y) / CBUI.instance.canvasRect.sizeDelta.y * Screen.height);
        }

        public void DragWindowEnd(object[] vars)
        {
            dragging = false;
            // Clearing the offset stops UpdateDrag from moving the bar until the next drag starts.
            dragOffset = Vector2.zero;
        }

        public virtual void OnActivate()
        {

        }

        public virtual void OnDeactivate()
        {
            // A window closed mid-drag stops following the cursor, because UpdateDrag checks this
            // flag.
            this.dragging = false;
        }

        public override void BringToFront()
        {
            dragBar.BringToFront();
        }

        public override void BringToFront(object[] vars)
        {
            dragBar.BringToFront();
        }
        public override void ToggleWindow()
        {
            active = !active;

            if (active)
            {
                // SetupWindow runs only on the first open. Later toggles reuse the parts it built.
                if (!setup)
                {
                    setup = true;
                    SetupWindow();
                }
                dragBar.SetActive(true);
                image_windowbackground.SetActive(true);
                BringToFront();
                OnActivate();
            }
            else
            {
                // Only a window that has been built has parts to hide.
                if (setup)
                {
                    dragBar.SetActive(false);
                    image_windowbackground.SetActive(false);
                    OnDeactivate();

                }
            }

            // Clamping only happens after the window has been dragged at least once, since
            // draggingRect is set on the first drag.
            if (draggingRect != null)
            {
                draggingRect.ClampRectToScreen();
            }
            if (AudioHandler.instance != null)
            {
                // One sound index plays on open and another on close.
                AudioHandler.instance.Play2DSound(active ? 12 : 13);
            }
            
        }
    }
}
