/*
 * Turns Unity pointer events on one object into stored callbacks, each with its own argument
 * array. A left press runs the down action and a right press runs the right-down action. A left
 * release runs the up action. Any press plays the sound action unless LUI_DragHandler reports a
 * drag in progress. TriggerLeftClick runs the sound, down and up actions in that order without a
 * pointer event, and without button checks or added event data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LUI
{
    public class LUI_EventTrigger_MouseClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Action<object[]> soundAction;
        public object[] soundActionVars;

        public Action<object[]> pointerDownAction;
        public object[] pointerDownVars;

        public Action<object[]> pointerUpAction;
        public object[] pointerUpVars;

        public Action<object[]> pointerRightDownAction;
        public object[] pointerRightDownVars;

        public void TriggerLeftClick()
        {
            if (soundAction != null)
            {
                
                // The sound plays when there is no drag handler, or when the handler is not
                // dragging.
                if (!LUI_DragHandler.instance || (LUI_DragHandler.instance && !LUI_DragHandler.instance.IsDragging()))
                {
                    soundAction(soundActionVars);
                }
            }

            if (pointerDownAction != null)
            {
                pointerDownAction(pointerDownVars);
            }
            if (pointerUpAction != null)
            {
                pointerUpAction(pointerUpVars);
            }
        }

        /// <summary>
        /// Copies the array, appends the event data, and writes the result back into the field
        /// passed by ref. A null array becomes a one-element array holding just the event.
        /// </summary>
        private void AddEventDataToVars(ref object[] vars, PointerEventData eventData)
        {
            List<object> objsTemp = new List<object>();


            if (vars != null)
               foreach (object o in vars)
                  objsTemp.Add(o);

            
            objsTemp.Add(eventData);

            vars = objsTemp.ToArray();
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            // Event data is added to both arrays before the button checks below.
            AddEventDataToVars(ref pointerDownVars, eventData);
            AddEventDataToVars(ref pointerRightDownVars, eventData);

            if (soundAction != null)
            {
                // As in TriggerLeftClick, the sound is skipped while a drag is in progress.
                if (!LUI_DragHandler.instance || !LUI_DragHandler.instance.IsDragging())
                {
                    soundAction(soundActionVars);
                }     
            }
            if (pointerDownAction != null)
            {
                // The down action fires only for the left button. Right presses go to
                // pointerRightDownAction instead.
                if (eventData.button == PointerEventData.InputButton.Left)
                    pointerDownAction(pointerDownVars);
            }
            if (pointerRightDownAction != null)
            {
                if (eventData.button == PointerEventData.InputButton.Right)
                    pointerRightDownAction(pointerRightDownVars);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {

            AddEventDataToVars(ref pointerUpVars, eventData);
            // Only a left-button release fires the up action.
            if (pointerUpAction != null && eventData.button == PointerEventData.InputButton.Left)
            {
                pointerUpAction(pointerUpVars);
            }
        }
    }
}
