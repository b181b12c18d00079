/*
 * In the editor, snaps this tile's GameObject to a world position read from its scene's name, and
 * shuts itself off once play mode starts.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class MapTileHandler : MonoBehaviour
{
    public Vector2 pos;
    public Material terrainBlockerMaterial;
    public Material terrainWalkableMaterial;
    public bool override_minimapAmbientColor, override_brightness, override_saturation, override_sunLight;
    public Color minimapAmbientColor = Color.white;
    public float brightness = 1, saturation = 1, sunLight = 1.5f;
    public bool enableReflectionProbes;

    public void Update()
    {

        // Disabling only stops later frames, so the rest of this call still runs once in play
        // mode.
        if (Application.isPlaying)
        {
            enabled = false;
        }

        // Each tile is 100 units square, so pos (3, 5) places the tile at (300, 0, 500).
        transform.position = new Vector3(pos.x * 100, 0, pos.y * 100);

        string sceneName = gameObject.scene.name;

        // The scene name must start with two underscore-separated integers; "3_5" yields (3, 5),
        // and this value takes effect in the positioning step on the next Update.
        pos = new Vector2(Convert.ToInt32(sceneName.Split('_')[0]), Convert.ToInt32(sceneName.Split('_')[1]));
    }

    void OnDrawGizmos()
    {
       
    }
}
