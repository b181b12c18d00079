/*
 * Keeps a list of registered terrains. Each terrain added picks up the current terrain detail
 * distance from video options, and a later distance change is pushed to every entry still present.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainHandler : MonoBehaviour
{
  public List<CBTerrain> terrains = new List<CBTerrain>();
  public static TerrainHandler instance;
  void Start()
  {
  }
  internal void Add(CBTerrain terrain)
  {
    terrains.Add(terrain);
    terrain.SetDetailDistance(VideoOptions.instance.options.terrainDetailDistance);
  }
  void Awake()
  {
    instance = this;
  }
  void Update()
  {
  }
  internal void SetTerrainDetailDistance(int terrainDetailDistance)
  {
    foreach (CBTerrain cBTerrain in terrains)
    {
      // Entries whose object or inner terrain is null are skipped but stay in the list.
      if (cBTerrain != null && cBTerrain.terrain != null)
      {
        cBTerrain.SetDetailDistance(terrainDetailDistance);
      }
    }
  }
}
