/*
 * Wraps a Unity Button together with its text, image, click trigger and navigation item, and
 * forwards setup calls to those parts. Navigation links go between nav items rather than between
 * buttons. Hover callbacks are registered on the image. The highlight sprite comes from the
 * texture loader and is shown by switching the button to sprite swap.
 */
using UnityEngine;
using UnityEngine.UI;
namespace LUI
{
    [System.Serializable]
    public class LUI_Button : LUIRect
    {
        public Button button;
        public LUI_Text text;
        public Vector2 position;
        public int soundId;
        public LUI_Image image;
        public LUI_EventTrigger_MouseClick clickAction;
        public LUI_NavItem navItem;

        public void SetClickVariables(object[] vars)
        {
            clickAction.pointerDownVars = vars;
        }

        /// <summary>
        /// Returns early when this button has no nav item; a null neighbour clears that direction
        /// instead of linking it, so passing null for all four detaches the item.
        /// </summary>
        public void SetNavigation(LUI_Button up, LUI_Button down, LUI_Button left, LUI_Button right)
        {
            if (navItem == null)
                return;
            if (up == null)
                navItem.up = null;
            else
                navItem.up = up.navItem;
            if (down == null)
                navItem.down = null;
            else
                navItem.down = down.navItem;
            if (left == null)
                navItem.left = null;
            else
                navItem.left = left.navItem;
            if (right == null)
                navItem.right = null;
            else
                navItem.right = right.navItem;
        }

        public void SetTransitionType(Selectable.Transition t)
        {
            button.transition = t;
        }

        public void SetHighlightSprite(object tex)
        {
            SetTransitionType(Selectable.Transition.SpriteSwap);
            // A fresh SpriteState is assigned, so only the highlighted sprite is set and any
            // pressed or disabled sprites set before are replaced by defaults.
            var state = new SpriteState();
            state.highlightedSprite = LUI_TextureLoader.instance.LoadSprite(tex);
            if (button == null)
                Debug.Log("Button null");
            button.spriteState = state;
        }

        public void AddMouseHoverText(string s)
        {
            image.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { s }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
        }

        public void AddMouseHover(System.Action<object[]> hoverSkill, object[] v1, System.Action<object[]> hoverSkillEnd, object[] v2)
        {
            image.AddMouseHover(hoverSkill, v1, hoverSkillEnd, v2);
        }

        public void AddMouseHover(System.Action<object[]> enter, object[] enterVars, System.Action<object[]> exit)
        {
            image.AddMouseHover(enter, enterVars, exit, null);
        }

    }

}
