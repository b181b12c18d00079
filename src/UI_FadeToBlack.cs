/*
 * Keeps a full-screen overlay whose alpha is moved every frame toward black or toward clear. The
 * FadeToBlack and FadeOutOfBlack overloads only set the direction, speed and, for fading out, the
 * starting amount, while Update applies the change scaled by frame time. Setup lazily creates the
 * stretched overlay image and raises the container to the front on each call, so a fade always
 * draws over other UI.
 */
using LUI;
using UnityEngine;
using UnityEngine.UI;

public class UI_FadeToBlack : MonoBehaviour
{
    public LUI_Image fadeBlack;
    public static UI_FadeToBlack instance;
    /// <summary>
    /// Grows and shrinks without an upper limit of 1, which lets values above 1 act as a hold time
    /// before the overlay visibly thins.
    /// </summary>
    public float fadeAmount;

    public bool fading;
    public float fadeSpeed;

    public LUIRect container;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LUI_Core.instance.Setup();
        container = LUI_Core.instance.AddEmptyContainer("FadeToBlack");
        // Ends with fading set to true, so the overlay starts at 1 and keeps rising from there.
        FadeOutOfBlack();
        FadeToBlack();
    }

    public void FadeToBlack()
    {
        FadeToBlack(1.5f);
    }

    public void FadeToBlack(float speed)
    {
        fading = true;
        Setup();
        fadeSpeed = speed;
    }

    public void FadeToBlackInstant()
    {
        Setup();
        // A large amount keeps the screen black for a long time after a later fade-out; at speed
        // 1.5 it takes about (10000 - 1) / 1.5 ≈ 6666 seconds to fall back to 1.
        fadeAmount = 10000;
        fadeBlack.image.color = new Color(fadeBlack.image.color.r, fadeBlack.image.color.g, fadeBlack.image.color.b, fadeAmount);
    }

    public float GetFadeAmount()
    {
        return fadeAmount;
    }

    public void FadeOutOfBlack()
    {
        FadeOutOfBlack(1.5f);
    }

    public void FadeOutOfBlack(float speed)
    {
        FadeOutOfBlack(speed, 1f);
    }

    /// <summary>
    /// Sets the starting opacity immediately; for example amount 2 at speed 1 stays fully black for
    /// about one second before visibly clearing.
    /// </summary>
    public void FadeOutOfBlack(float speed, float amount)
    {
        fadeAmount = amount;
        fading = false;
        Setup();
        fadeSpeed = speed;
        fadeBlack.image.color = new Color(fadeBlack.image.color.r, fadeBlack.image.color.g, fadeBlack.image.color.b, fadeAmount);
    }

    void Setup()
    {
        // The image is recreated if it was never made or if its underlying image has gone, for
        // example after the container was rebuilt.
        if (fadeBlack == null || fadeBlack.image == null)
        {
            fadeBlack = LUI_Core.instance.AddImage(36, Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero, container, false);
            fadeBlack.SetImageInstant(36);
            fadeBlack.spawnedObject.name = "BlackFade";
            fadeBlack.SetHorizontalStretch(0, 1);
            fadeBlack.SetVerticalStretch(0, 1);
        }
        container.BringToFront();
    }

    private void Update()
    {
        if(fadeBlack != null && fadeBlack.image != null)
        {
            if (fading)
                fadeAmount += fadeSpeed * Time.deltaTime;
            else
                fadeAmount -= fadeSpeed * Time.deltaTime;
            // The lower bound stops fade-outs going negative; the upper bound is int.MaxValue.
            fadeAmount = Mathf.Clamp(fadeAmount, 0, 2147483647);

            fadeBlack.SetImageAlpha(fadeAmount);
        }
    }
}
