/*
 * Shows and hides a window through its background image. SetupWindow runs once on the first
 * opening, and an open or close sound plays when an AudioHandler exists.
 */
using UnityEngine;

namespace LUI
{
    public class LUI_Window : MonoBehaviour
    {
        public bool active;
        public LUI_Image image_windowbackground;
        public bool setup;

        public virtual void SetupWindow()
        {
        }

        void Start()
        {
        }


        /// <summary>
        /// active is forced to false first so the toggle always opens the window; if it was already
        /// open, BringToFront and the open sound run again.
        /// </summary>
        public void Open()
        {
            active = false;
            ToggleWindow();
        }

        /// <summary>
        /// vars is ignored, and the window always ends up closed.
        /// </summary>
        public void Close(object[] vars = null)
        {
            active = true;
            ToggleWindow();
        }

        public virtual void BringToFront(object[] vars)
        {
            image_windowbackground.BringToFront();
        }

        public virtual void BringToFront()
        {
            image_windowbackground.BringToFront();
        }

        public virtual void ToggleWindow(object[] vars)
        {
            ToggleWindow();
        }

        public virtual void ToggleWindow()
        {
            active = !active;

            if (active)
            {
                // The setup flag makes subclasses run SetupWindow only on the first opening.
                if (!setup)
                {
                    setup = true;
                    SetupWindow();
                }
                image_windowbackground.SetActive(true);
                BringToFront();
            }
            else
            {
                image_windowbackground.SetActive(false);
            }

            //SOUND
            if (AudioHandler.instance != null) AudioHandler.instance.Play2DSound(active ? Custom_SFX.window_Open : Custom_SFX.window_Close);
        }
    }
}
