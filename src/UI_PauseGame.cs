/*
 * Pauses play by setting the time scale to 0 and disabling the main camera, then covers the screen
 * with a darkened grayscale capture of the current frame and a centered message. Other code
 * reaches it through the static instance set in Awake. Play resumes through UnPause, either by
 * clicking the backdrop or by pressing any key once a short delay has run out. Update counts that
 * delay down in unscaled time. UnPause sets the time scale back to 1, re-enables the camera and
 * destroys the overlay.
 */
using LUI;
using UnityEngine;

public class UI_PauseGame : MonoBehaviour
{
    public static UI_PauseGame instance;

    public LUIRect container;
    /// <summary>
    /// Update reads this flag to decide whether to count down the delay and watch for a key press.
    /// </summary>
    public bool paused;
    /// <summary>
    /// Seconds of real time that must pass after pausing before a key press can resume. Update
    /// counts it down with unscaled delta time, so it still runs while timeScale is 0.
    /// </summary>
    public float canCancelTimer = 0;

    private void Awake()
    {
        instance = this;
    }    

    public void PauseGame()
    {        
        paused = true;
        Time.timeScale = 0;
        CBCameraController.instance.cam.enabled = false;
        // A second call to PauseGame without an UnPause in between replaces the old overlay
        // instead of stacking another one.
        if (container != null) container.Destroy();

        container = LUI_Core.instance.AddEmptyContainer("GamePaused");
        container.GetParentTransform();

        // The full-screen image shows the screenshot and also receives the click that resumes
        // play.
        LUI_Image bg = LUI_Core.instance.AddImage("invisible", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container);
        bg.SetStretch(0, 1, 0, 1);

        LUI_Core.AddText(24, TextAnchor.MiddleCenter, Position.center, Position.center, new Vector2(0, 0), new Vector2(600, 300), container, "Game paused\n\nClick to continue");

        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot = ScreenCapture.CaptureScreenshotAsTexture();
        Utils.ScaleTexture(screenshot, (int)(screenshot.width * 0.3f), (int)(screenshot.height * 0.3f));
      
        for (int i = 0; i < screenshot.height; i++)
        {
            for (int j = 0; j < screenshot.width; j++)
            {
                Color pixel = screenshot.GetPixel(j, i);
                // Weighted luminance, where green counts most and blue least. A white pixel gives
                // 0.3 + 0.59 + 0.11 = 1.0.
                float gray = pixel.r * 0.3f + pixel.g * 0.59f + pixel.b * 0.11f;
                float brightnessFactor = 0.25f;
                // Dims the gray to a quarter, so that white pixel ends as gray 0.25.
                gray *= brightnessFactor;
                screenshot.SetPixel(j, i, new Color(gray, gray, gray));
            }
        }

        // Uploads the SetPixel changes; without this the sprite would show the unmodified capture.
        screenshot.Apply();

        for (int p = 0; p < 1; p++)
        {
        }

        Sprite sprite = Sprite.Create(screenshot, new Rect(0, 0, screenshot.width, screenshot.height), new Vector2(0.5f, 0.5f));
        bg.image.sprite = sprite;
        bg.AddClickDown(UnPause);

        // A key press within the first tenth of a second after pausing does not resume play.
        canCancelTimer = 0.1f;
    }

    /// <summary>
    /// Averages each pixel with its neighbours up to kernelSize away on both axes (a 5×5 window for
    /// kernelSize 2) and writes the results into a new texture. Pixels closer than kernelSize to an
    /// edge are not written.
    /// </summary>
    private Texture2D BlurImage(Texture2D image)
    {
        Texture2D blurredTex = new Texture2D(image.width, image.height);

        int kernelSize = 2; // Adjust the blur radius as desired

        for (int y = kernelSize; y < image.height - kernelSize; y++)
        {
            for (int x = kernelSize; x < image.width - kernelSize; x++)
            {
                Color sum = Color.black;

                for (int oy = -kernelSize; oy <= kernelSize; oy++)
                {
                    for (int ox = -kernelSize; ox <= kernelSize; ox++)
                    {
                        sum += image.GetPixel(x + ox, y + oy);
                    }
                }

                sum /= (kernelSize * kernelSize) * 4;
                blurredTex.SetPixel(x, y, sum);
            }
        }

        blurredTex.Apply();
        return blurredTex;
    }

    private void Update()
    {
        if (paused == true)
        {
            if (canCancelTimer > 0)
            {
                canCancelTimer -= Time.unscaledDeltaTime;
            }
            else if (Input.anyKeyDown == true)
            {
                UnPause(null);
            }
        }
    }

    /// <summary>
    /// The object array lets this method serve as a click handler. Its contents are not read, and
    /// Update passes null.
    /// </summary>
    public void UnPause(object[] obj)
    {
        paused = false;
        CBCameraController.instance.cam.enabled = true;
        Time.timeScale = 1;
        if (container != null) container.Destroy();
    }
}
