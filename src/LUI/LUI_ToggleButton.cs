/*
 * A toggle button: each method sets isOn and then shows or hides toggleImage to match. Toggle
 * flips the state and by default plays an on or off sound, while ToggleOn and ToggleOff set the
 * state silently.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LUI
{
    public class LUI_ToggleButton : LUIRect
    {
        public bool isOn;
        public LUI_Image toggleImage;

        public void Toggle()
        {
            Toggle(true);
        }

        public void ToggleOff()
        {
            isOn = false;
            toggleImage.SetActive(isOn);
        }

        public void ToggleOn()
        {
            isOn = true;
            toggleImage.SetActive(isOn);
        }

        public void Toggle(bool playSound)
        {
            isOn = !isOn;
            toggleImage.SetActive(isOn);
            //Sound
            if (playSound)
            {
                if (isOn) AudioHandler.instance.Play2DSound(Custom_SFX.toggleOn);
                else AudioHandler.instance.Play2DSound(Custom_SFX.toggleOff);
            }
        }

    }
}
