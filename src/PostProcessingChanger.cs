/*
 * Temporarily overrides ambient occlusion, saturation and depth-of-field focus on a
 * post-processing volume and eases them back afterwards. Start records the profile's values as the
 * baseline and copies them into the editable fields. While active is set, Update writes those
 * fields into the profile each frame and holds endTimer at 5. Once active is cleared, the settings
 * are pulled back toward the baseline for 5 seconds.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PostProcessingChanger : MonoBehaviour
{
    public PostProcessVolume ppv;

    public float aoIntensity;
    public float aoRadius;
    public float saturation;

    public float focusDistance;

    public bool active;

    public float start_aoIntensity;
    public float start_aoRadius;
    public float start_saturation;
    public float start_focusDistance;

    public float endTimer;

    // Start is called before the first frame update
    void Start()
    {
        PostProcessProfile p = ppv.profile;


        var ao = p.GetSetting<AmbientOcclusion>();
        start_aoIntensity = ao.intensity.value;
        start_aoRadius = ao.radius.value;

        var cg = p.GetSetting<ColorGrading>();
        start_saturation = cg.saturation.value;

        var dof = p.GetSetting<DepthOfField>();
        start_focusDistance = dof.focusDistance.value;

        aoIntensity = start_aoIntensity;
        aoRadius = start_aoRadius;
        saturation = start_saturation;
        focusDistance = start_focusDistance;
    }

    // Update is called once per frame
    void Update()
    {
        if (active)
        {
            PostProcessProfile p = ppv.profile;
            var ao = p.GetSetting<AmbientOcclusion>();
            ao.intensity.value = aoIntensity;
            ao.radius.value = aoRadius;

            var cg = p.GetSetting<ColorGrading>();
            cg.saturation.value = saturation;

            var dof = p.GetSetting<DepthOfField>();
            dof.focusDistance.value = focusDistance;

            // Keeps the full fade-out window available for as long as active stays set.
            endTimer = 5;
        }
        else if (endTimer > 0)
        {
            endTimer -= Time.deltaTime;

            PostProcessProfile p = ppv.profile;
            var ao = p.GetSetting<AmbientOcclusion>();
            // Lerping by frame time moves about that share of the remaining gap each frame, so
            // after 5 seconds roughly e^-5, under 1%, of the gap remains at any frame rate.
            ao.intensity.value = Mathf.Lerp(ao.intensity.value, start_aoIntensity, Time.deltaTime);
            ao.radius.value = Mathf.Lerp(ao.radius.value, start_aoRadius, Time.deltaTime);

            var cg = p.GetSetting<ColorGrading>();
            cg.saturation.value = start_saturation;
            cg.saturation.value = Mathf.Lerp(cg.saturation.value, start_saturation, Time.deltaTime);

            var dof = p.GetSetting<DepthOfField>();
            // Focus distance moves at a quarter of that rate, so about e^-1.25, roughly 29%, of
            // its gap is still left when the timer runs out.
            dof.focusDistance.value = Mathf.Lerp(dof.focusDistance.value, start_focusDistance, .25f * Time.deltaTime);
        }
    }
}
