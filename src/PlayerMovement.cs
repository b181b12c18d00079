/*
 * Shows the path the player will walk as a row of footprint markers and tells the quest system
 * when the player enters a new map cell. The markers come from a pool seeded with one footprint
 * instance in Start and grown by cloning the first entry. Each shown marker also gets a minimap
 * icon, which RemovePathIndicator takes away again. CheckArea polls the map position every half
 * second.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public Player player;

    public GameObject prefab_footprint;
    public List<GameObject> pathIndicators = new List<GameObject>();

    public Vector2 previousMap;


    void Start()
    {
        player = GetComponent<Player>();
        // This inactive first instance is the template that later markers are cloned from.
        GameObject i = Instantiate(prefab_footprint);
        pathIndicators.Add(i);
        i.SetActive(false);

        // (-1,-1) stands for no map seen yet, so the first successful check always calls EnterMap.
        previousMap = new Vector2(-1, -1);
        InvokeRepeating("CheckArea", 0, .5f);
    }
    void CheckArea()
    {
        // During character creation or before a save has loaded, the check is skipped and
        // previousMap is left unchanged.
        if (UI_CharacterCreation.instance.active)
        {
            return;
        }
        if (!SaveHandler.instance.loaded)
        {
            return;
        }

        
        Vector2 map = Utils.GetMapPos(transform.position);
        if (previousMap == new Vector2(-1, -1) || map != previousMap)
        {
            QuestHandler.instance.EnterMap(map);
        }
        previousMap = map;
    }

    public void RemovePathIndicator()
    {
        foreach (var i in pathIndicators)
        {
            UI_Minimap.instance.RemoveMapIcon(i.transform, UI_Minimap.MapIconType.path);
            i.SetActive(false);
        }
    }
    /// <summary>
    /// Places a marker at the start of each segment, then every 2.5 units along it, and a last one
    /// at the final point. For example, two points 6 apart give markers at 0, 2.5, 5 and 6.
    /// </summary>
    public void CreatePathIndicator(List<Vector3> path)
    {
        RemovePathIndicator();
        if (path == null || path.Count == 0)
        {
            return;
        }
        float indicatorSpacing = 2.5f;
        
        int count = 0;

        // The first pass sizes the pool: one marker per segment plus floor(length / 2.5), plus one
        // for the end. For a length that is an exact multiple of 2.5 this counts one more than the
        // loop below places; the surplus markers are hidden at the end.
        for (int i = 0; i < path.Count-1; i++)
        {
            Vector3 p0 = path[i];
            Vector3 p1 = path[i + 1];

            float dis = Vector3.Distance(p0, p1);

            count++;
            if (dis > 0.0001f)
            {
                count += Mathf.FloorToInt(dis / indicatorSpacing);
            }
        }
        count++;

        while (pathIndicators.Count < count)
        {
            GameObject i = Instantiate(pathIndicators[0]);
            i.SetActive(false);
            pathIndicators.Add(i);
        }

        count = 0;
        for (int i = 0; i < path.Count-1; i++)
        {
            Vector3 p0 = path[i];
            Vector3 p1 = path[i + 1];

            float dis = Vector3.Distance(p0, p1);


            Transform t = pathIndicators[count].transform;
            UI_Minimap.instance.AddMapIcon(t, UI_Minimap.MapIconType.path, "");
            t.position = p0;
            pathIndicators[count].SetActive(true);

            // Each marker faces the next marker position, and only the yaw is kept so it lies
            // flat.
            Vector3 look = dis > indicatorSpacing ? p0 + (p1 - p0).normalized * indicatorSpacing : p1;

            if (look != t.position)
            {
                t.LookAt(look);
                t.rotation = Quaternion.Euler(0, t.localEulerAngles.y, 0);
            }

            count++;

            // A zero-length segment gets only its start marker, which also avoids dividing by
            // zero.
            if (dis <= 0.0001f)
            {
                continue;
            }
            Vector3 step = (p1 - p0) / dis;

            float travelled = indicatorSpacing;
            while (travelled < dis)
            {
                Vector3 pos = p0 + step * travelled;

                Transform t1 = pathIndicators[count].transform;
                UI_Minimap.instance.AddMapIcon(t1, UI_Minimap.MapIconType.path, "");
                t1.position = pos;
                pathIndicators[count].SetActive(true);

                Vector3 lookt1 = travelled + indicatorSpacing < dis ? p0 + step * (travelled + indicatorSpacing) : p1;

                if (lookt1 != t1.position)
                {
                    t1.LookAt(lookt1);
                    t1.rotation = Quaternion.Euler(0, t1.localEulerAngles.y, 0);
                }

                count++;

                travelled += indicatorSpacing;
            }
        }

        // The end marker looks at the previous marker and then turns 180 degrees, so it faces away
        // from it.
        Vector3 p = path[path.Count-1];
        Transform tt = pathIndicators[count].transform;
        UI_Minimap.instance.AddMapIcon(tt, UI_Minimap.MapIconType.path, "");
        tt.position = p;
        pathIndicators[count].SetActive(true);

        if (count > 0)
        {
            Vector3 backLook = pathIndicators[count - 1].transform.position;
            if (backLook != tt.position)
            {
                tt.LookAt(backLook);
                tt.rotation = Quaternion.Euler(0, tt.localEulerAngles.y + 180, 0);
            }
                
        }
        count++;

        // Entries beyond this path are hidden; their minimap icons were already removed at the
        // start.
        for (int i = count; i < pathIndicators.Count; i++)
        {
            pathIndicators[i].SetActive(false);
        }
    }

    internal void Reached()
    {
        RemovePathIndicator();
    }

    // Update is called once per frame
    void Update()
    {

    }

}
