/*
 * Selects environment targets once a second and eases the scene toward them every frame. The
 * targets come from the first matching custom EnvironmentArea or, failing that, from the map at
 * the player's map position. ChangeArea only stores fog, light and colour targets and toggles sun
 * versus indoor light. Update then lerps render settings, camera and lights toward those targets,
 * faster while speedUpTimer runs. ManualStart must run before Update, because Update reads the
 * lights it finds or creates.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentAreaHandler : MonoBehaviour
{
    public List<EnvironmentArea> environmentAreas = new List<EnvironmentArea>();


    public Light sunLight;
    public Light indoorLight;

    public static EnvironmentAreaHandler instance;

    public Light nightsightLight;
    public Light torchLight;

    public bool inCustomEnvironmentArea;

    public float fogginess;
    public Color fogColor;
    public int viewDistance;
    public Color ambientColor;
    public Color sunColor;
    public MapsHandler.Map currentMap;
    public float sunIntensity;
    public float indoorLightIntensity;
    public bool indoors;

    private float nightsightIntensity;
    private float torchlightIntensity;

    public float speedMultiplier;

    public float speedUpTimer;

    private void Awake()
    {
        instance = this;
    }

    public void ManualStart()
    {
        // A 5 second burst at multiplier 10, after which Update drops the multiplier to 0.5.
        speedUpTimer = 5;
        speedMultiplier = 10;
        // Fog end starts at 70 and then moves toward the camera's far clip plane in Update.
        RenderSettings.fogEndDistance = 70;
        InvokeRepeating("CheckEnvironmentAreas", 2, 1);
        InvokeRepeating("CheckExtraLightIntensity", 2, 1);

        // Both lights are looked up by exact GameObject name, so objects with these names must
        // exist in the scene.
        sunLight = GameObject.Find("SunLight").GetComponent<Light>();
        indoorLight = GameObject.Find("IndoorLight").GetComponent<Light>();

        // Both extra lights are parented 3 units above the player so they travel with it. Their
        // intensities are eased toward targets set by CheckExtraLightIntensity.
        GameObject nightsight = new GameObject("NightsightLight");
        nightsight.transform.SetParent(Player.instance.transform);
        nightsight.transform.localPosition = new Vector3(0, 3, 0);
        nightsightLight = nightsight.AddComponent<Light>();
        nightsightLight.color = new Color(0, 1, 1);
        nightsightLight.range = 150;
        nightsightLight.shadows = LightShadows.Hard;

        GameObject torch = new GameObject("TorchLight");
        torch.transform.SetParent(Player.instance.transform);
        torch.transform.localPosition = new Vector3(0, 3, 0);
        torchLight = torch.AddComponent<Light>();
        torchLight.color = new Color(1, 0.5f, 0);
        torchLight.range = 50;
        torchLight.shadows = LightShadows.None;
    }

    private void CheckEnvironmentAreas()
    {
        EnvironmentArea ea = GetCustomEnvironmentArea();
        if (ea != null)
        {
            inCustomEnvironmentArea = true;
            ChangeArea(ea.map);
        }
        else
        {
            MapsHandler.Map map = MapsHandler.instance.GetMap(Utils.GetMapPos(OpenWorldLoader.instance.player.transform.position));
            // When the player leaves a custom area, inCustomEnvironmentArea is still true from the
            // last tick. That forces ChangeArea even if the sceneId is unchanged, so the map's
            // settings replace the area's.
            if (currentMap == null || map.sceneId != currentMap.sceneId || inCustomEnvironmentArea == true)
            {
                ChangeArea(map);
            }
            inCustomEnvironmentArea = false;
        }
    }

    /// <summary>
    /// A null map is ignored, so the previous targets stay. Only the sun/indoor light toggle takes
    /// effect immediately; everything else is picked up gradually by Update.
    /// </summary>
    public void ChangeArea(MapsHandler.Map map)
    {
        if (map != null)
        {
            currentMap = map;

            indoors = map.indoors;

            if (map.indoors)
            {
                sunLight.enabled = false;
                indoorLight.enabled = true;
            }
            else
            {
                sunLight.enabled = true;
                indoorLight.enabled = false;
            }

            float pfNodeSize = map.pfNodeSize;

            sunColor = map.sunColor;
            sunIntensity = map.sunlight;
            indoorLightIntensity = map.indoorSunlight;

            // The minimap label changes only when the map has a non-empty name and the minimap is
            // not showing a custom name.
            if (map.name != null && map.name != "")
            {
                if (!UI_Minimap.instance.customMapName)
                {
                    UI_Minimap.instance.text_area.SetText(map.name);
                }
            }

            fogColor = map.fogColor;
            viewDistance = map.viewdistance;
            bool hasWaterCol = map.hasWaterColor;
            fogginess = map.fogginess;
            ambientColor = map.ambientColor;
        }   
    }

    /// <summary>
    /// Areas are visited in registration order, and the first one that is active after its checks,
    /// active in the hierarchy and accepted by Utils.ColliderContainsPoint wins. Checks run only on
    /// areas visited before that match.
    /// </summary>
    public EnvironmentArea GetCustomEnvironmentArea()
    {
        foreach (EnvironmentArea ea in environmentAreas)
        {
            ea.CBChecks();
            if (ea != null && ea.active && ea.gameObject.activeInHierarchy && Utils.ColliderContainsPoint(ea.transform))
            {
                return ea;
            }
        }

        return null;
    }

    void Update()
    {
        // Worked numbers: during the burst the lerp factor is 0.25 * 10 * dt = 2.5 * dt, about
        // 0.04 per frame at 60 fps. After the burst it is 0.25 * 0.5 * dt, twenty times slower.
        if (speedUpTimer > 0)
        {
            speedUpTimer = speedUpTimer - 1 * Time.deltaTime;

            if (speedUpTimer <= 0)
            {
                speedMultiplier = 0.5f;
            }
        }

        CBCameraController.instance.viewDistance = Mathf.Lerp(CBCameraController.instance.viewDistance, viewDistance, 0.25f * Time.deltaTime * speedMultiplier);
        float maxFog = CBCameraController.instance.cam.farClipPlane;
        // Fog end moves toward the far clip plane at 5 * speedMultiplier units per second and is
        // clamped so it never passes it, even when the far plane shrinks.
        RenderSettings.fogEndDistance = Mathf.MoveTowards(RenderSettings.fogEndDistance, maxFog, 5 * speedMultiplier * Time.deltaTime);

        if (RenderSettings.fogEndDistance > CBCameraController.instance.cam.farClipPlane)
        {
            RenderSettings.fogEndDistance = CBCameraController.instance.cam.farClipPlane;
        }

        // Example: fogginess 0.3 with a far plane of 200 gives a target start of 140. If fog end
        // is still at 100, the clamp below caps the start at 95.
        float fogStart = (1f - fogginess) * maxFog;
        RenderSettings.fogStartDistance = Mathf.MoveTowards(RenderSettings.fogStartDistance, fogStart, 5 * speedMultiplier * Time.deltaTime);

        if (RenderSettings.fogStartDistance > RenderSettings.fogEndDistance - 5)
        {
            RenderSettings.fogStartDistance = RenderSettings.fogEndDistance - 5;
        }

        RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, fogColor, 0.25f * speedMultiplier * Time.deltaTime);

        // The camera background follows the fog colour so the horizon blends into the fog.
        CBCameraController.instance.cam.backgroundColor = RenderSettings.fogColor;

        RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, ambientColor, 0.25f * speedMultiplier * Time.deltaTime);
        sunLight.intensity = Mathf.Lerp(sunLight.intensity, sunIntensity, 0.25f * speedMultiplier * Time.deltaTime);
        sunLight.color = Color.Lerp(sunLight.color, sunColor, 0.25f * speedMultiplier * Time.deltaTime);

        nightsightLight.intensity = Mathf.Lerp(nightsightLight.intensity, nightsightIntensity, 0.25f * speedMultiplier * Time.deltaTime);
        // The torch eases 8 times faster (2 versus 0.25) than the other lights.
        torchLight.intensity = Mathf.Lerp(torchLight.intensity, torchlightIntensity, 2f * speedMultiplier * Time.deltaTime);

        // The indoor light is eased only while indoors, and it uses the sun colour as its target
        // colour.
        if (indoors)
        {
            indoorLight.intensity = Mathf.Lerp(indoorLight.intensity, indoorLightIntensity, 0.25f * speedMultiplier * Time.deltaTime);
            indoorLight.color = Color.Lerp(indoorLight.color, sunColor, 0.25f * speedMultiplier * Time.deltaTime);
        }
    }

    private void CheckExtraLightIntensity()
    {
        // Targets reset to 0 every second. A light is switched off only once its eased intensity
        // falls below 0.05, so it fades out rather than cutting off.
        nightsightIntensity = 0f;

        if (Player.instance.buffs.HasBuff(37))
        {
            nightsightIntensity = 0.75f;
            nightsightLight.enabled = true;
        }
        else
        {
            if (nightsightLight.intensity < 0.05f)
            {
                nightsightLight.enabled = false;
            }
        }

        torchlightIntensity = 0f;
        if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.torch))
        {
            torchlightIntensity = 0.75f;
            torchLight.enabled = true;
        }
        else
        {
            if(torchLight.intensity < 0.05f)
            {
                torchLight.enabled = false;
            }
        }
    }

    /// <summary>
    /// Restarts the same 5 second, ×10 burst that ManualStart begins; the overload lets the caller
    /// choose both values.
    /// </summary>
    public void SpeedUpTransition()
    {
        speedUpTimer = 5;
        speedMultiplier = 10;
    }

    public void SpeedUpTransition(float timer, float multiplier)
    {
        speedUpTimer = timer;
        speedMultiplier = multiplier;
    }

    public void Teleport()
    {
        Teleport(true);
    }

    /// <summary>
    /// Teleporting only restarts the fast transition so the new area's settings apply quickly.
    /// </summary>
    public void Teleport(bool blackFade)
    {
        SpeedUpTransition();
    }
}
