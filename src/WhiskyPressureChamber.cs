/*
 * Models one pressure chamber of the whisky puzzle. AddPressure and ReleasePressure change the
 * integer pressure and toggle the correct-pressure effects, while Update eases a displayed value
 * toward it for the bar and shakes the chamber mesh. Going past 12 vents the chamber to 0 and
 * starts a one-second violent shake.
 */
using UnityEngine;

public class WhiskyPressureChamber : MonoBehaviour
{
    public Interactable interactable;
    public Transform pressureBar;
    public int pressure;
    /// <summary>
    /// Base name cached so WhiskyPuzzle can rebuild the label with the pressure each frame without
    /// appending repeatedly.
    /// </summary>
    public string interactableName;

    public Transform whiskyChamber;
    float correctPressureShakeTimer;
    public float correctPressureShakeSpeed = 10.0f;
    public float correctPressureShakeIntensity = .025f;

    float currentPressure;

    public ParticleSystem gfx_releasePressure, gfx_correctPressure, gfx_correctPressureLoop;
    public AudioSource sfx_correctPressureLoop;

    public int correctPressure;

    public float tooMuchPressureShakeTimer;
    public AnimationCurve correctPressureShakeCurve;

    void Start()
    {
        interactable = GetComponent<Interactable>();
        interactableName = interactable.objectName;
        // Requires children with these exact names and an AudioSource on this object.
        pressureBar = transform.FindDeepChild("PressureBar");
        whiskyChamber = transform.FindDeepChild("whiskyChamber");
        gfx_releasePressure = transform.FindDeepChild("gfx_releasePressure").GetComponent<ParticleSystem>();
        gfx_correctPressure = transform.FindDeepChild("gfx_correctPressure").GetComponent<ParticleSystem>();
        gfx_correctPressureLoop = transform.FindDeepChild("gfx_correctPressureLoop").GetComponent<ParticleSystem>();
        sfx_correctPressureLoop = GetComponent<AudioSource>();
        sfx_correctPressureLoop.clip = AudioHandler.instance.LoadClip(642);
    }

    void Update()
    {
        // Eases toward pressure and clamps to 0..12, so the bar's depth scale runs from 0.1 to
        // 12.1.
        currentPressure = Mathf.Clamp(Mathf.Lerp(currentPressure, pressure, 5 * Time.deltaTime), 0, 12);

        pressureBar.transform.localScale = new Vector3(1, 1, .1f + currentPressure);

        if (tooMuchPressureShakeTimer > 0)
        {
            tooMuchPressureShakeTimer -= Time.deltaTime;
            correctPressureShakeTimer += correctPressureShakeSpeed * Time.deltaTime;
            // The phase wraps to 0 past 1, so the curve is sampled over 0..1 as a repeating cycle.
            if (correctPressureShakeTimer > 1)
            {
                correctPressureShakeTimer = 0;
            }
            // Amplitude starts at 7 times normal when the timer is set to 1 and shrinks linearly
            // to 0.
            float speedMult = tooMuchPressureShakeTimer * 7;
            whiskyChamber.transform.localPosition = new Vector3(0, correctPressureShakeCurve.Evaluate(correctPressureShakeTimer) * correctPressureShakeIntensity * speedMult, 0);
        }
        else
        {
            if (pressure == correctPressure)
            {
                correctPressureShakeTimer += correctPressureShakeSpeed * Time.deltaTime;
                if (correctPressureShakeTimer > 1)
                {
                    correctPressureShakeTimer = 0;
                }
                whiskyChamber.transform.localPosition = new Vector3(0, correctPressureShakeCurve.Evaluate(correctPressureShakeTimer) * correctPressureShakeIntensity, 0);
            }
            else
            {
                whiskyChamber.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

    public void AddPressure(int i)
    {
        pressure += i;
        if (i > 0)
        {
            // Negative values already carry a minus sign from ToString, so only positives get a
            // "+".
            UI_NPCChatBubbles.instance.AddChatBubble("+" + i.ToString(), transform);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble(i.ToString(), transform);
        }

        // Effects are chosen from the value before the clamp and overflow below.
        if (pressure == correctPressure)
        {
            gfx_correctPressure.Play();
            gfx_correctPressureLoop.Play();
            sfx_correctPressureLoop.Play();
        }
        else
        {
            gfx_correctPressure.Stop();
            gfx_correctPressureLoop.Stop();
            sfx_correctPressureLoop.Stop();
        }
        
        if(pressure < 0)
        {
            pressure = 0;
        }
        // Example: pressure 10 plus 5 gives 15, which vents to 0 instead of capping at 12.
        if(pressure > 12)
        {
            ReleasePressure();
            tooMuchPressureShakeTimer = 1;
        }
    }

    public void ReleasePressure()
    {
        AudioHandler.instance.PlaySound(640, transform.position);
        gfx_correctPressure.Stop();
        gfx_correctPressureLoop.Stop();
        gfx_releasePressure.Play();
        sfx_correctPressureLoop.Stop();
        // currentPressure is not reset, so the bar shrinks gradually through Update's easing.
        pressure = 0;
    }
}
