/*
 * Wraps a Unity UI Image with setters for its sprite, colour, alpha, fill and material. It also
 * attaches the LUI event trigger components for drag, hover and clicks. Each attach method turns
 * raycastTarget on, because the event system only sends pointer events to graphics its raycast can
 * hit. The hover, click-down and right-click methods reuse an existing trigger and overwrite its
 * callbacks, while AddClickUp, ClickToBringToFront and AddDrag always add a new component. Sprite
 * loading is handed to LUI_TextureLoader.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace LUI
{
    [Serializable]
    public class LUI_Image : LUIRect
    {
        public Image image;

        public void SetImage(object frontImage)
        {
            // A null image hides the Image and skips loading.
            if (frontImage == null)
            {
                this.image.enabled = false;
                return;
            }
            else
            {
                this.image.enabled = true;
            }
            LUI_TextureLoader.instance.LoadTexture(this.image, frontImage);
        }

        public void SetImageInstant(object frontImage)
        {
            this.image.enabled = true;
            // Unlike SetImage, this never disables the Image for null input. It also passes true
            // as the loader's extra flag.
            LUI_TextureLoader.instance.LoadTexture(this.image, frontImage, true);
        }

        public void SetMaterial(string fontName)
        {
            // The name is looked up under Materials/ in a Resources folder.
            this.image.material = Resources.Load<Material>("Materials/" + fontName);
        }

        public void RaycastImage(bool on)
        {
            this.image.raycastTarget = on;
        }

        public void AddDragToArea()
        {
            spawnedObject.AddComponent<LUI_DragToArea>();
        }

        public Mask AddMask()
        {
            Mask m = spawnedObject.AddComponent<Mask>();
            // The image is hidden but still clips its children to its shape.
            m.showMaskGraphic = false;
            return m;
        }

        public void SetImageColor(Color c)
        {
            this.image.color = c;
        }

        public void SetImageType(Image.Type t, Image.FillMethod m)
        {
            this.image.type = t;
            this.image.fillMethod = m;
        }

        public void SetImageAlpha(float v)
        {
            // Only alpha changes; the RGB values are kept.
            this.image.color = new Color(this.image.color.r, this.image.color.g, this.image.color.b, v);
        }

        public void LerpImageAlpha(float alpha)
        {
            // Each call moves alpha 5 × deltaTime of the way to the target, which gives a
            // frame-rate-independent ease. At 60 fps going from 0 toward 1, the first call gives
            // about 0.083.
            SetImageAlpha(Mathf.Lerp(this.image.color.a, alpha, 5f * Time.deltaTime));
        }

        public void SetImageFillAmount(float f)
        {
            this.image.fillAmount = f;
        }

        public void LerpImageAlpha(float alpha, float speed)
        {
            // Same easing with a caller-chosen rate. Mathf.Lerp clamps, so a rate × deltaTime of 1
            // or more jumps straight to the target.
            SetImageAlpha(Mathf.Lerp(this.image.color.a, alpha, speed * Time.deltaTime));
        }

        public void AddDrag(Action<object[]> startDrag, Action<object[]> endDrag, object[] eventVariables)
        {
            AddDrag(startDrag, null, endDrag, eventVariables);
        }

        public void AddDrag(Action<object[]> startDrag, Action<object[]> duringDrag, Action<object[]> endDrag, object[] eventVariables)
        {
            GameObject g = this.spawnedObject;

            // Registered in CBUI's draggableRects list before the trigger is attached.
            CBUI.instance.draggableRects.Add(this);

            LUI_EventTrigger_Drag d = g.AddComponent<LUI_EventTrigger_Drag>();
            // The spawned object's own Image component is used here, not the image field.
            this.spawnedObject.GetComponent<Image>().raycastTarget = true;
            Action<object[]> startDdragAction = startDrag;
            Action<object[]> endDragAction = endDrag;
            d.startDrag = startDdragAction;
            d.duringDrag = duringDrag;
            d.endDrag = endDragAction;
            // The same vars array is handed to the start, during and end callbacks.
            d.vars = eventVariables;
        }

        public void RemoveMouseHover()
        {
            // Removes every hover trigger on the object, not just the first.
            foreach (LUI_EventTrigger_MouseEnter e in spawnedObject.GetComponents<LUI_EventTrigger_MouseEnter>())
            {
                GameObject.Destroy(e);
            }
        }

        public void RemoveMouseClick()
        {
            foreach (LUI_EventTrigger_MouseClick e in this.spawnedObject.GetComponents<LUI_EventTrigger_MouseClick>())
            {
                GameObject.Destroy(e);
            }
        }

        public void AddMouseHover(Action<object[]> enter, object[] enterVars, Action<object[]> exit, object[] exitVars)
        {
            GameObject g = this.spawnedObject;
            LUI_EventTrigger_MouseEnter e = g.GetComponent<LUI_EventTrigger_MouseEnter>();
            if (e == null)
            {
                e = g.AddComponent<LUI_EventTrigger_MouseEnter>();
            }
            this.spawnedObject.GetComponent<Image>().raycastTarget = true;
            e.enterAction = enter;
            e.enterVars = enterVars;
            e.exitAction = exit;
            e.exitVars = exitVars;
        }

        public void AddMouseHover(Action<object[]> enter, object[] enterVars, Action<object[]> exit)
        {
            AddMouseHover(enter, enterVars, exit, null);
        }

        public void AddClickDown(Action<object[]> pointerDown)
        {
            AddClickDown(pointerDown, null);
        }

        public void AddClickUp(Action<object[]> pointerUp, object[] pointerUpVars)
        {
            // Always adds a new component. Calling this twice leaves two up handlers, and both
            // fire.
            LUI_EventTrigger_MouseClick c = this.spawnedObject.AddComponent<LUI_EventTrigger_MouseClick>();
            this.spawnedObject.GetComponent<Image>().raycastTarget = true;
            c.pointerUpAction = pointerUp;
            c.pointerUpVars = pointerUpVars;
        }

        public void AddClickDown(Action<object[]> pointerUp, object[] pointerUpVars)
        {
            GameObject g = this.spawnedObject;
            LUI_EventTrigger_MouseClick c = g.GetComponent<LUI_EventTrigger_MouseClick>();
            if (c == null)
            {
                c = g.AddComponent<LUI_EventTrigger_MouseClick>();
            }
            this.spawnedObject.GetComponent<Image>().raycastTarget = true;
            // Despite the parameter names, this sets the down action and its vars.
            c.pointerDownAction = pointerUp;
            c.pointerDownVars = pointerUpVars;
        }

        public virtual void AddRightClickDown(Action<object[]> pointerUp, object[] pointerUpVars)
        {
            GameObject g = this.spawnedObject;
            LUI_EventTrigger_MouseClick c = g.GetComponent<LUI_EventTrigger_MouseClick>();
            if (c == null)
            {
                c = g.AddComponent<LUI_EventTrigger_MouseClick>();
            }
            this.spawnedObject.GetComponent<Image>().raycastTarget = true;
            // Stored as the right-button action, which OnPointerDown runs only for right presses.
            c.pointerRightDownAction = pointerUp;
            c.pointerRightDownVars = pointerUpVars;
        }

        public void ClickToBringToFront()
        {
            ClickToBringToFront(this.spawnedObject);
        }

        public void ClickToBringToFront(GameObject g)
        {
            // A new component is added on every call, so repeated calls stack handlers.
            LUI_EventTrigger_MouseClick c = g.AddComponent<LUI_EventTrigger_MouseClick>();
            this.spawnedObject.GetComponent<Image>().raycastTarget = true;
            // This uses LUI_Element.BringToTop, which makes the spawned object the last sibling.
            c.pointerDownAction = BringToTop;
        }
    }
}
