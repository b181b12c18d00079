/*
 * Manages a building made of numbered floors, each with exterior, interior and path children and a
 * set of trigger bounds, and shows or hides them by the floor the player stands on. In play mode
 * it registers with HouseHandler, builds its floor list from a child named Floors, and then polls
 * CheckActive every half second. When the player is inside a bound and the configured checks pass,
 * the roof and camera colliders hide and floors above the current one vanish; on leaving, the
 * exterior view returns with only the first floor's paths on. SortBuildingGameobjects and
 * ShowFloor move or display children by floor id outside the polling loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class House : MonoBehaviour
{
    /// <summary>
    /// True while the player is inside; its change from false to true triggers a single NPC
    /// visibility refresh in CheckActive.
    /// </summary>
    public bool active = false;
    public bool setup = false;
    public bool showShadowRenderers;
    /// <summary>
    /// When false, CheckActive returns at once and HouseHandler's disabled-floor test skips this
    /// house.
    /// </summary>
    public bool accessible = true;
    [Header("Manually set floor collider heights?")]
    public bool overrideFloorHeights = false;
    public bool building = false;
    public BuildingMode buildingMode;
    public bool forceBuildingModeOnLol;
    public List<Transform> collidersExcludedFromNpcVisiblityCheck = new List<Transform>();

    public GameObject roof;
    public GameObject cameraColliders;

    public int buildingFloor = 1;
    public List<Floor> floors = new List<Floor>();
    public int currentFloor;
    /// <summary>
    /// Parsed from visibilityChecks in play mode; empty before then.
    /// </summary>
    private List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    public string visibilityChecks;
    public int firstFloor = 1;


    public enum BuildingMode
    {

        interior,
        exterior,
        roof,
        pathing
    }

    private void OnEnable()
    {

    }

    void Start()
    {
        DelayedStart();
    }

    /// <summary>
    /// Runs only in play mode because the class also executes in the editor; disabling the
    /// component stops Update but not the repeating CheckActive invoke, which first fires after 1
    /// second.
    /// </summary>
    void DelayedStart()
    {
        if (Application.isPlaying)
        {
            HouseHandler.instance.houses.Add(this);
            ToggleShadowRenderers(false);
            SetupFloors();
            InvokeRepeating("CheckActive", 1, 0.5f);
            this.enabled = false;
            generatedChecks = CBActions.instance.CreateCBChecks(visibilityChecks);
        }
    }

    /// <summary>
    /// Re-parents each direct child not named after a structural part into the target chosen by
    /// buildingMode and buildingFloor; the children are copied to a list first because re-parenting
    /// changes the collection being walked. GetFloor returns null for an unknown id, so floors need
    /// to be set up first.
    /// </summary>
    public void SortBuildingGameobjects()
    {
        List<string> excluded = new List<string>{"Shadows", "Floors", "Others", "ExitPosition", "Roof", "CameraColliders" };

        foreach (Transform object1 in transform.Cast<Transform>().ToList())
        {
            if (!excluded.Contains(object1.gameObject.name))
            {
                if (buildingMode == BuildingMode.interior)
                {
                    Debug.Log("Sorting " + object1.gameObject.name + " to floor " + buildingFloor + " Interiors");
                    object1.gameObject.transform.SetParent(GetFloor(buildingFloor).interiors.transform);
                }
                else if (buildingMode == BuildingMode.exterior)
                {
                    Debug.Log("Sorting " + object1.gameObject.name + " to floor " + buildingFloor + " Exteriors");
                    object1.gameObject.transform.SetParent(GetFloor(buildingFloor).exteriors.transform);
                }
                else if (buildingMode == BuildingMode.roof)
                {
                    Debug.Log("Sorting " + object1.gameObject.name + " to  Roof");
                    object1.gameObject.transform.SetParent(roof.transform);
                }
                else if (buildingMode == BuildingMode.pathing)
                {
                    Debug.Log("Sorting " + object1.gameObject.name + " to  pathing");
                    object1.gameObject.transform.SetParent(GetFloor(buildingFloor).paths.transform);
                }
            }

        }
    }

    public void ShowFloor(int id)
    {
        ShowFloor(GetFloor(id));
    }

    /// <summary>
    /// Hides every floor parent, then shows only f with interiors and exteriors on and paths off,
    /// and hides the roof.
    /// </summary>
    public void ShowFloor(Floor f)
    {
        foreach (Floor f1 in floors)
        {
            f1.floorParentObject.SetActive(false);
        }

        f.floorParentObject.SetActive(true);
        f.interiors.SetActive(true);
        f.exteriors.SetActive(true);
        f.paths.SetActive(false);
        roof.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Walks the direct children of Shadows, disables all their colliders, and sets their renderers
    /// to cast shadows normally or to cast only shadows without being drawn.
    /// </summary>
    public void ToggleShadowRenderers(bool showShadows)
    {
        foreach (Transform shadows in transform.Find("Shadows"))
        {       
            foreach (Collider col in shadows.GetComponentsInChildren<Collider>())
            {
                col.enabled = false;
            }
            
            if (shadows.GetComponentInChildren<Renderer>() != null)
            {
                foreach (Renderer rend in shadows.GetComponentsInChildren<Renderer>())
                {
                    rend.GetComponent<Renderer>().shadowCastingMode = showShadows == true ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds floors from scratch: each child of Floors whose name ends in Floor becomes a Floor
    /// whose id is the name's first character, e.g. 2Floor gives id 2; a first character that is
    /// not a digit makes Convert.ToInt32 throw.
    /// </summary>
    public void SetupFloors(bool editorSetup = false)
    {
        setup = true;
        floors.Clear();
        // A firstFloor of 0 is treated as unset and becomes 1.
        if(firstFloor == 0)
        {
            firstFloor = 1;
        }

        // A house without an ExitPosition child throws here, before the Floors check below can
        // log.
        GameObject exitPosition = transform.Find("ExitPosition").gameObject;
        Transform floorsTransform = transform.Find("Floors");
        if (floorsTransform == null)
        {
            Debug.Log("Failed to setup house " + gameObject.name + " in scene "+ gameObject.scene.name);
            return;
        }
        foreach (Transform floor in floorsTransform )
        {
                // Every child of Floors is activated, including ones whose names do not end in
                // Floor.
                floor.gameObject.SetActive(true);

                if (floor.gameObject.name.EndsWith("Floor"))
                {
                    Floor newFloor = new Floor();
                    newFloor.floorParentObject = floor.gameObject;
                    newFloor.floorId = System.Convert.ToInt32(floor.gameObject.name.Substring(0, 1));
                    newFloor.exteriors = floor.Find("Exteriors").gameObject;
                    newFloor.interiors = floor.Find("Interiors").gameObject;
                    newFloor.paths = floor.Find("Paths").gameObject;
                    newFloor.exteriorsActive = true;
                    newFloor.exteriors.SetActive(true);
                    newFloor.paths.SetActive(false);
                    newFloor.interiorsActive = false;
                    newFloor.interiors.SetActive(false);
                    newFloor.exitPosition = exitPosition;

                    // GetComponentsInChildren includes the Colliders transform itself, which the
                    // check below skips; every descendant becomes a bound of this floor.
                    foreach (Transform col in floor.transform.Find("Colliders").GetComponentsInChildren<Transform>())
                    {
                        if (!col.Equals(floor.transform.Find("Colliders").transform))
                        {
                            // Layer 2 is Unity's built-in Ignore Raycast layer; the box is reset
                            // to a unit cube so the bound's extent comes from the transform's
                            // position, rotation and scale.
                            col.gameObject.layer = 2;

                            BoxCollider b = col.GetComponent<BoxCollider>();
                            if (b != null)
                            {
                                b.isTrigger = true;
                                b.center = new Vector3(0, 0, 0);
                                b.size = new Vector3(1, 1,1);
                            }
                            newFloor.bounds.Add(col);
                            if (col.gameObject.GetComponent<Renderer>() != null)
                            {
                                col.gameObject.GetComponent<Renderer>().enabled = false;
                            }
                        }
                    }
                    floors.Add(newFloor);
                }

        }

        ToggleShadowRenderers(false);

        // Only the first floor's paths start enabled; if no floor has that id, GetFloor returns
        // null and this throws.
        GetFloor(firstFloor).paths.SetActive(true);
        GetFloor(firstFloor).pathsActive = true;

        roof = transform.Find("Roof").gameObject;
        roof.SetActive(true);
        // Sorting by id makes floor order independent of hierarchy order.
        floors = floors.OrderBy(x => x.floorId).ToList();
        cameraColliders = transform.Find("CameraColliders").gameObject;
    }

    /// <summary>
    /// Linear search returning the first floor with this id, or null.
    /// </summary>
    public Floor GetFloor(int floorId)
    {
        foreach (Floor f in floors)
        {
            if (f.floorId == floorId)
            {
                return f;
            }
        }

        return null;
    }

    /// <summary>
    /// currentFloor is reset to 0 and then set to the id of the last floor whose bound contains the
    /// player, so with overlapping bounds the floor later in sorted order wins.
    /// </summary>
    public void CheckActive()
    {
        if (!accessible)
        {
            return;
        }

        Vector3 playerPos = OpenWorldLoader.instance.player.transform.position;
        currentFloor = 0;


        foreach (Floor f in floors)
        {
            foreach (Transform t in f.bounds)
            {
                if (Utils.ColliderContainsPoint(t.transform, playerPos))
                {
                    currentFloor = f.floorId;
                }
            }
        }

        // Entering needs both a floor hit and passing checks; if either fails while active, the
        // house switches back to the outside view.
        if (currentFloor > 0 && CBActions.instance.CheckCBChecks(generatedChecks, this))
        {

            foreach (Interactable_DoorStaysOpen d in GetComponentsInChildren<Interactable_DoorStaysOpen>())
            {
                if (d.alwaysOpen)
                {
                    d.Open();
                }
            }
            // doNpcChecks is true only on the poll where the house goes from inactive to active.
            bool doNpcChecks = false;

            if (!active)
            {
                 doNpcChecks = true;
            }


            active = true;
            FurnitureRandomizerHandler.instance.Setup();
            roof.SetActive(false);
            cameraColliders.SetActive(false);
            // Example: on floor 2 of 3, floor 1 shows exteriors only, floor 2 shows both, floor 3
            // shows nothing, and only floor 2 keeps its paths.
            foreach (Floor f in floors)
            {
                if (f.floorId == currentFloor)
                {
                    f.ActivateExteriors();
                    f.ActivateInteriors();
                }
                else if (f.floorId < currentFloor)
                {
                    f.ActivateExteriors();
                    f.DeactivateInteriors();
                }
                else
                {
                    f.DeactivateExteriors();
                    f.DeactivateInteriors();
                }

                if (f.floorId == currentFloor)
                {
                    f.ActivatePath();
                }
                else
                {
                    f.DeactivatePath();
                }
            }
            if (doNpcChecks)
            {
                NPCHandler.instance.CheckVisibleNpcs(true);
            }
        }
        else if (active)
        {
            // On leaving, all exteriors return, interiors hide, and every path except the first
            // floor's is switched off, matching the state SetupFloors leaves.
            active = false;
            roof.SetActive(true);
            cameraColliders.SetActive(true);
            foreach (Floor f in floors)
            {
                f.ActivateExteriors();
                if (f.pathsActive && f.floorId != firstFloor)
                {
                    f.DeactivatePath();
                }
                f.DeactivateInteriors();

            }
            // The first floor's path is turned back on if it was switched off while the player was
            // on another floor.
            if (!GetFloor(firstFloor).pathsActive)
            {
                GetFloor(firstFloor).ActivatePath();
            }

            foreach (Interactable_DoorStaysOpen d in GetComponentsInChildren<Interactable_DoorStaysOpen>())
            {
                if (d.alwaysOpen)
                {
                    d.Close();
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Guarded so destroying this house after the handler is gone does not throw.
        if (HouseHandler.instance != null)
        {
            HouseHandler.instance.houses.Remove(this);
        }
    }


    /// <summary>
    /// Keeps visibility flags beside the GameObjects so each Activate or Deactivate call acts only
    /// on a real change of state.
    /// </summary>
    [Serializable]
    public class Floor
    {
        public int floorId;
        public GameObject floorParentObject;
        public GameObject exteriors;
        public GameObject interiors;
        public GameObject paths;
        public List<Transform> bounds = new List<Transform>();
        public GameObject exitPosition;
        public bool interiorsActive;
        public bool exteriorsActive;
        public bool pathsActive;
        internal bool showBounds;

        public void ActivateInteriors()
        {
            if (!interiorsActive)
            {
                interiorsActive = true;
                interiors.SetActive(true);

                EnvironmentAreaHandler.instance.SpeedUpTransition();
    
            }
            

        }
        public void DeactivateInteriors()
        {
            if (interiorsActive)
            {
                interiorsActive = false;
                interiors.SetActive(false);

      
            }

        }

        public void ActivateExteriors()
        {
            if (!exteriorsActive)
            {
                exteriorsActive = true;
                exteriors.SetActive(true);

           
            }

        }
        public void DeactivateExteriors()
        {
            if (exteriorsActive)
            {
                exteriorsActive = false;
                exteriors.SetActive(false);

            }

        }

        /// <summary>
        /// Turning paths on refreshes NPC visibility, loot visibility and the raycaster grid map.
        /// </summary>
        public void ActivatePath()
        {
            if (!pathsActive)
            {
                pathsActive = true;
                paths.SetActive(true);
                NPCHandler.instance.CheckVisibleNpcs(true);
                LootHandler.instance.CheckVisible();
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
       

        }
        /// <summary>
        /// Before the paths hide, any active NPC inside a bound of this floor whose starting
        /// position lies outside that bound is teleported to the exit position; NPCs that started
        /// inside stay where they are.
        /// </summary>
        public void DeactivatePath()
        {
            if (pathsActive)
            {
                pathsActive = false;
                foreach(NPC n in NPCHandler.instance.activeNpcs)
                {
                    if(n != null)
                    {
                        foreach (Transform t in bounds)
                        {
                            if (Utils.ColliderContainsPoint(t.transform, n.transform.position))
                            {
                                if (!Utils.ColliderContainsPoint(t.transform, n.startingPosition))
                                {
                                    n.Teleport(exitPosition.transform.position);
                                }
                            }
                        }
                    }
                }
                paths.SetActive(false);
                NPCHandler.instance.CheckVisibleNpcs();
                LootHandler.instance.CheckVisible();
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }


        }
    }

}
