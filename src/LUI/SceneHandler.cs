/*
 * Changes scenes either at once or after a fade to black. ChangeScene only sets a flag; Update
 * then requests the fade every frame until the fade amount reaches 1, loads the scene and starts
 * fading back out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LUI
{
    public class SceneHandler : MonoBehaviour
    {

        public static SceneHandler instance;
        // Use this for initialization
        void Awake()
        {
            instance = this;
        }

        public void ChangeSceneInstant(string sceneName)
        {
            // Clearing the flag first stops Update from loading the scene again on later frames.
            changing = false;
            SceneManager.LoadScene(sceneName);
            Debug.Log("changing instant");
            UI_FadeToBlack.instance.FadeOutOfBlack();
        }

        string changingTo;
        bool changing;

        public void ChangeScene(string sceneName)
        {
            changing = true;
            changingTo = sceneName;
        }

        private void Update()
        {
            if (changing)
            {
                UI_FadeToBlack.instance.FadeToBlack();
                if (UI_FadeToBlack.instance.GetFadeAmount() >= 1f)
                {
                    ChangeSceneInstant(changingTo);
                }
            }
        }

    }

}
