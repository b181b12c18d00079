/*
 * Registers the attached Terrain with TerrainHandler at Start and lets callers set the terrain's
 * detail object draw distance.
 */
using UnityEngine;

public class CBTerrain : MonoBehaviour
{
    public Terrain terrain;

    void Awake()
    {
        terrain = GetComponent<Terrain>();
    }

    void Start()
    {
        TerrainHandler.instance.Add(this);
    }

    void Update()
    {
    }

    public void SetDetailDistance(int terrainDetailDistance)
    {
        terrain.detailObjectDistance = (float)terrainDetailDistance;
    }
}
