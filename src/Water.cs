/*
 * Eases the water material's colour toward a target every frame, using the default colour unless
 * CustomColor has set one; nothing in this class clears that flag.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    public static Water instance;
    private void Awake()
    {
        instance = this;
    }
    Color defaultColor = new Color(90f/255, 110f / 255, 120f / 255);
    Color defaultDeepColor = new Color(58f / 255, 88f / 255, 91f / 255);


    public Color currentColor, targetColor;
    public Material mat;

    public bool hasCustomColor;

    void Start()
    {
        mat = GetComponent<Renderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        if (!hasCustomColor)
        {
            targetColor = defaultColor;
        }
        // Each frame closes 0.25 × deltaTime of the remaining gap, about 0.4% per frame at 60 fps.
        currentColor = Color.Lerp(currentColor, targetColor, 0.25f * Time.deltaTime);
        mat.SetColor("_MainColor", currentColor);
        // The deep colour tracks the current colour at 70% brightness.
        mat.SetColor("_DeepWaterColor", new Color(currentColor.r * 0.7f, currentColor.g * 0.7f, currentColor.b * 0.7f));

    }

    public void CustomColor(Color waterColor)
    {
        hasCustomColor = true;
        targetColor = waterColor;
    }
}
