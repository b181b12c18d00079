/*
 * Wraps Unity physics raycasts for picking things in the world. Cursor rays go through the CBUI
 * main camera, except in RaycastGeneric, which uses Camera.main. Downward rays start at a fixed
 * height above a given point. Most methods return null on no relevant hit;
 * RaycastWalkableTerrainDown returns its input instead.
 */
using Assets.Scripts.Construction;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Handlers
{
public class RaycastsHandler : MonoBehaviour
{
    /// <summary>
    /// Ray length for the cursor casts that have no layer filter.
    /// </summary>
    private const float defaultRaycastDist = 10000f;

    public static RaycastsHandler instance;

    private void Awake()
    {
        instance = this;
    }

    public Vector3? RaycastTerrainFromCursor(Vector3 pointerPosition)
    {
        // Only colliders on the pf_walkable layer within 100 units of the camera count.
        if (Physics.Raycast(LUI.CBUI.instance.mainCamera.ScreenPointToRay(pointerPosition), out RaycastHit raycastHit, 100f, LayerMask.GetMask(new[] { "pf_walkable" })))
        {
            return raycastHit.point;
        }

        return null;
    }

    public Vector3 RaycastWalkableTerrainDown(Vector3 pos)
    {
        // The cast starts at pos itself and reaches 100 units down, so pos must be above the
        // ground. A miss returns pos unchanged, which callers cannot tell from a hit exactly at
        // pos.
        if (Physics.Raycast(pos, Vector3.down, out RaycastHit raycastHit, 100f, LayerMask.GetMask(new[] { "pf_walkable" })))
        {
            return raycastHit.point;
        }
        return pos;
    }

    public ConstructionTerrain RaycastHouseTerrainFromTop(Vector3 terrainPos, out Vector3? raycastPosition)
    {
        float raycastHeight = 100f;
        // The ray starts 100 above terrainPos and is 102 long, ending 2 below it. For example, y =
        // 5 casts from 105 down to 3.
        RaycastHit[] raycastAll = Physics.RaycastAll(new Ray(terrainPos + new Vector3(0f, raycastHeight, 0f), Vector3.down), raycastHeight + 2f);
        // RaycastAll results come in no guaranteed distance order, so the first
        // ConstructionTerrain in array order wins.
        foreach (RaycastHit raycastHit in raycastAll)
        {
            if (!(raycastHit.transform == null))
            {
                var constructionTerrain = raycastHit.transform.gameObject.GetComponent<ConstructionTerrain>();
                if (constructionTerrain != null)
                {
                    // The output is the terrain object's own transform position, not the point
                    // where the ray hit.
                    raycastPosition = raycastHit.transform.position;

                    return constructionTerrain;
                }
            }
        }
        raycastPosition = null;

        return null;
    }

    public Dictionary<GameObject, Vector3> RaycastAllFromTop(Vector3 pos)
    {
        Dictionary<GameObject, Vector3> returnHits = new Dictionary<GameObject, Vector3>();
        float raycastHeight = 100f;
        // The ray starts 50 above pos and reaches 50 below it; raycastHeight only sets its length.
        RaycastHit[] raycastAll = Physics.RaycastAll(new Ray(pos + new Vector3(0, 50, 0), Vector3.down), raycastHeight);
        foreach (RaycastHit raycastHit in raycastAll)
        {
            // Keying by GameObject keeps one hit point per object, the first in array order.
            if (raycastHit.transform != null && !returnHits.ContainsKey(raycastHit.transform.gameObject))
            {
                returnHits.Add(raycastHit.transform.gameObject, raycastHit.point);
            }
        }

        return returnHits;
    }

    public ConstructionTerrain RaycastHouseTerrain(Vector3 pointerPosition)
    {
        // Only the nearest collider on any layer is checked; if it has no ConstructionTerrain, the
        // result is null.
        if (Physics.Raycast(LUI.CBUI.instance.mainCamera.ScreenPointToRay(pointerPosition), out RaycastHit raycastHit, defaultRaycastDist))
        {
            GameObject go = raycastHit.transform.gameObject;
            if (go != null)
            {
                return go.GetComponent<ConstructionTerrain>();
            }
        }
        return null;
    }

    public ConstructableBase RaycastFurniture(Vector3 pointerPosition)
    {
        if (Physics.Raycast(LUI.CBUI.instance.mainCamera.ScreenPointToRay(pointerPosition), out RaycastHit raycastHit, defaultRaycastDist))
        {
            GameObject go = raycastHit.transform.gameObject;
            if (go != null)
            {
                ConstructableCollider cc = go.GetComponent<ConstructableCollider>();
                if (cc != null)
                {
                    // The ConstructableBase is looked up on the collider's direct parent, so
                    // furniture must keep that hierarchy.
                    return cc.transform.parent.GetComponent<ConstructableBase>();
                }
            }
        }
        return null;
    }

    public List<T> RaycastGeneric<T>(Vector3 pointerPosition)
    {
        RaycastHit[] raycasts = Physics.RaycastAll(Camera.main.ScreenPointToRay(pointerPosition), defaultRaycastDist);

        List<T> returnList = new List<T>();

        foreach (RaycastHit hit in raycasts)
        {
            // GetComponentInParent also searches ancestors, so several hit colliders under one
            // owner add that owner more than once.
            if (hit.transform != null && hit.transform.gameObject.GetComponentInParent<T>() != null)
            {
                returnList.Add(hit.transform.gameObject.GetComponentInParent<T>());
            }
        }

        // No matches give null rather than an empty list, so callers must null-check.
        if (returnList.Count() == 0)
        {
            return null;
        }

        return returnList;
    }
}
}
