/*
 * Wraps a Unity InputField with text and focus helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace LUI
{
    public class LUI_InputField : LUIRect
    {
        public InputField inputField;

        internal LUI_Image image;
        internal LUI_Text text;

        void Start()
        {

        }

        public void SetText(string s)
        {
            this.inputField.text = s;
        }
        public string GetText()
        {
            // Rich-text formatting is stripped on read, so the result can differ from what SetText
            // stored.
            return Utils.RichTextStripper.StripRichTextFormat(this.inputField.text);
        }

        public void Focus()
        {
            // Focus and UnFocus call Unity's field activation directly.
            this.inputField.ActivateInputField();
        }

        public bool IsFocused()
        {
            return this.inputField.isFocused;
        }

        public void UnFocus()
        {
            this.inputField.DeactivateInputField();
        }

        void Update()
        {
        }
    }
}
