/*
 * Handles building furniture inside player houses. A translucent preview follows the pointer and
 * is tinted green or red depending on whether its footprint fits the house's cell grid. Placing
 * instantiates "ConstructionBuilds/<id>" from Resources, snaps it to the centre of a one-unit
 * cell, marks the cells on the house's ConstructionTerrain, and saves the piece through
 * PlayerHouseHandler. Picking it up reverses each step. StartBuildingMode sets the shared state:
 * preview object, prefab id, item type id and rotation. StopBuildingMode resets it. Every
 * successful change refreshes the pathing map one second later.
 */
using Assets.Scripts.Construction;
using FenreTo;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Handlers
{
    public class ConstructablesHandler : MonoBehaviour
    {
        public static ConstructablesHandler instance;
        /// <summary>
        /// Set by StartBuildingMode and cleared by StopBuildingMode; also read through
        /// buildingModeEnabled().
        /// </summary>
        public bool isBuildingModeEnabled;

        /// <summary>
        /// Looked up by id with Single or SingleOrDefault, so each id must appear exactly once;
        /// Single throws when no template matches.
        /// </summary>
        public List<ConstructableTemplate> constructionTemplates = new List<ConstructableTemplate>();

        /// <summary>
        /// InteractConstructable acts only on PICK_UP.
        /// </summary>
        public enum InteractionAction
        {
            PICK_UP
        }

        /// <summary>
        /// One material shared by every preview renderer; it is loaded lazily in
        /// SetupPreviewPrefabColors, and tinting it recolours the whole preview at once.
        /// </summary>
        Material material_constructablePreview;

        private void Awake()
        {
            ConstructablesHandler.instance = this;
        }

        // Use this for initialization
        void Start()
        {

        }


        /// <summary>
        /// Started by name through StartCoroutine("ForceUpdateMapAfterDelay"), so the method name
        /// and those strings must stay in step.
        /// </summary>
        public IEnumerator ForceUpdateMapAfterDelay()
        {

            yield return new WaitForSeconds(1.0f);
            RayCasterGrid.instance.ForceUpdateMap();
            Debug.Log("Updated pathing map!");
        }

        /// <summary>
        /// The only live preview; RemoveConstructablePrefabIfExists destroys it and resets this to
        /// null.
        /// </summary>
        GameObject constructionPreviewInstantiatedPrefab;

        /// <summary>
        /// StartBuildingMode sets this and constructableItemTypeId from the same item.typeId, so
        /// template ids and item ids share one numbering.
        /// </summary>
        public int constructablePrefabId = 0;
        private int constructableItemTypeId = 0;

        /// <summary>
        /// Degrees read back from the preview after each rotation (0 to 360); cast to int when
        /// building and reset to 0 by StopBuildingMode.
        /// </summary>
        private float currentPrefabRotationY = 0.0f;

        ConstructableTemplate constructionPreviewTemplate;

        /// <summary>
        /// Does nothing unless the selected item is in the inventory. If the target house is not
        /// unlocked, building mode ends with a chat message. If AddConstructable fails, building
        /// mode stays on for another try. On success one item is consumed, the map refresh is
        /// scheduled and building mode ends. An id below 1 is only logged.
        /// </summary>
        public void BuildSelectedPrefab(Vector3 terrainPosition)
        {
            if (this.constructablePrefabId < 1)
            {
                Debug.LogError("attempting to build invalid constructable prefab");
            }

            if (UI_Inventory.instance.HasItem(constructableItemTypeId))
            {
                Vector3? nullableFromTopPosition;
                var houseTerrfromTop = RaycastsHandler.instance.RaycastHouseTerrainFromTop(terrainPosition, out nullableFromTopPosition);
                if (houseTerrfromTop != null)
                {
                    //check if player owns this house!
                    if (PlayerHouseHandler.instance.unlockedHouses.Contains(houseTerrfromTop.playerHouse.uniqueId))
                    {
                        // The rotation is truncated, e.g. 89.9 becomes 89, which still maps to
                        // direction code 1 in getDirCode.
                        var isSuccessAddConstructable = AddConstructable(constructablePrefabId, terrainPosition, (int)currentPrefabRotationY);
                        if (isSuccessAddConstructable)
                        {
                            UI_Inventory.instance.RemoveItem(constructableItemTypeId);
                            StartCoroutine("ForceUpdateMapAfterDelay");
                            StopBuildingMode();
                        }
                    }
                    else
                    {
                        StopBuildingMode();
                        UI_Chatbox.instance.AddChatMessage("You cannot build here. This is not your house.", UI_Chatbox.MessageType.gameplay);
                    }

                }
                else
                {
                    StopBuildingMode();
                    UI_Chatbox.instance.AddChatMessage("You cannot build here. This is not your house.", UI_Chatbox.MessageType.gameplay);
                }
            }
        }

        int getPrefabDirectionCode(int rot)
        {
            return getDirCode(rot);
        }

        int getGoDirectionCode(GameObject gameObject)
        {
            return getDirCode(gameObject.transform.rotation.eulerAngles.y);
        }

        int getDirCode(float eulerY)
        {
            // Takes the angle's magnitude modulo 360, restores its sign, adds 5 and divides by 90.
            // So 0→0, 90→1, 180→2 and 270→3. The +5 absorbs small float error: 89.9 gives 94.9/90,
            // which truncates to 1.
            return (int)((eulerY * System.Math.Sign(eulerY) % 360 * System.Math.Sign(eulerY) + 5) / 90);
        }



        /// <summary>
        /// A fresh placement: loading is false, so a new GUID is generated and the piece is saved.
        /// </summary>
        public bool AddConstructable(int constructableId, Vector3 terrainPosition, int rotation)
        {
            return AddConstructable(constructableId, terrainPosition, rotation, "", false);
        }

        /// <summary>
        /// With loading true the given furnitureUniqueId is kept, and the animation, sounds and
        /// database write are skipped. Returns true only after the prefab is instantiated and its
        /// cells are recorded; each failure returns false after a log.
        /// </summary>
        public bool AddConstructable(int constructableId, Vector3 terrainPosition, int rotation, string furnitureUniqueId, bool loading)
        {
            Vector3? nullableFromTopPosition = null;
            var houseTerrfromTop = RaycastsHandler.instance.RaycastHouseTerrainFromTop(terrainPosition, out nullableFromTopPosition);

            if (houseTerrfromTop == null)
            {
                Debug.Log("House terrain for constructable " + constructableId + " at " + terrainPosition + " not found!!!!");
                return false;
            }

            // The PlayerHouse on the terrain or its parents supplies the house id for the database
            // record.
            var phouse = houseTerrfromTop.GetComponentInParent<PlayerHouse>();

            var prefabTemplate = constructionTemplates.Single(x => x.id == constructableId);

            Debug.Log("adding const " + constructableId);



            if (!loading)
            {
                // The GUID also becomes the GameObject name, which InteractConstructable uses to
                // delete the database record.
                furnitureUniqueId = System.Guid.NewGuid().ToString();
            }


            if (prefabTemplate == null)
            {
                Debug.LogError("prefab undefined for id : " + constructableId);
            }

            if (houseTerrfromTop != null && prefabTemplate != null)
            {
                // World x/z of the centre of the cell under terrainPosition; the cell index below
                // is taken from the same position so both refer to one cell.
                var cellCoords = GetHouseSnappedTerrainCoordinates(terrainPosition, houseTerrfromTop);
                if (cellCoords != null)
                {
                    //check if it can fit in current cell terrain map

                    var snappedCellCoords = GetHouseSnappedCellCoordinates(terrainPosition, houseTerrfromTop);
                    if (snappedCellCoords != null && cellCoords != null)
                    {
                        int cellX = (int)snappedCellCoords.Value.x;
                        int cellZ = (int)snappedCellCoords.Value.y;


                        if (houseTerrfromTop.CanFitCells(cellX, cellZ, prefabTemplate.w, prefabTemplate.h, getPrefabDirectionCode(rotation), prefabTemplate.layer))
                        {

                            //instantiate

                            var instantiatedPrefab = Instantiate(Resources.Load("ConstructionBuilds/" + prefabTemplate.id, typeof(GameObject)), houseTerrfromTop.transform.parent.transform) as GameObject;
                            var constBase = instantiatedPrefab.GetComponent<ConstructableBase>();
                            constBase.prefabId = constructableId;
                            constBase.terrain = houseTerrfromTop;
                            instantiatedPrefab.gameObject.name = furnitureUniqueId;

                            // x/z come from the cell centre and y from the top-down raycast hit on
                            // the house terrain.
                            var snappedVector3Heightfix = new Vector3(cellCoords.Value.x, nullableFromTopPosition.Value.y, cellCoords.Value.y);

                            instantiatedPrefab.transform.position = snappedVector3Heightfix;

                            Debug.Log("layer  " + prefabTemplate.layer);

                            //snap to table

                            if (prefabTemplate.layer == ConstructionTerrain.HouseLayer.TABLE)
                            {

                                // TABLE-layer pieces are lifted to the hit point of a
                                // ConstructableTable below them; when several tables are hit, the
                                // last one in the results wins.
                                var resultsRaycastAll = RaycastsHandler.instance.RaycastAllFromTop(instantiatedPrefab.transform.position);

                                foreach (var kvpRaycastAll in resultsRaycastAll)
                                {
                                    Debug.Log("looping... " + kvpRaycastAll.Key.gameObject.name);
                                    if (kvpRaycastAll.Key.GetComponent<ConstructableTable>() != null)
                                    {
                                        Debug.Log("found " + kvpRaycastAll.Key.gameObject.name);
                                        instantiatedPrefab.transform.position = new Vector3(instantiatedPrefab.transform.position.x, kvpRaycastAll.Value.y, instantiatedPrefab.transform.position.z);
                                    }
                                }
                            }


                            instantiatedPrefab.transform.rotation = Quaternion.Euler(0, rotation, 0);



                            // Cells are marked with the same direction code and layer used by
                            // CanFitCells; pick-up recomputes the direction from the object's
                            // rotation to clear the same cells.
                            houseTerrfromTop.AddConstructable((int)snappedCellCoords.Value.x, (int)snappedCellCoords.Value.y, prefabTemplate.w, prefabTemplate.h, getPrefabDirectionCode(rotation), prefabTemplate.layer, instantiatedPrefab.GetComponent<ConstructableBase>());

                            if (!loading)
                            {

                                var poh = instantiatedPrefab.GetComponent<POHFurnitureAnimation>();
                                if (poh != null)
                                {
                                    poh.playAnimation = true;
                                }

                                AudioHandler.instance.Play2DSound(818);
                                if (prefabTemplate.placeSfx.Count > 0)
                                {
                                    // One of the template's place sounds is picked at random and
                                    // played 0.5 s later.
                                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.PlaySfx2D, sfxId = Utils.PickRandomIntFromList(prefabTemplate.placeSfx), timer = 0.5f });
                                }
                                //add to database
                                PlayerHouseHandler.instance.AddFurniture(furnitureUniqueId, phouse.uniqueId, constructableId, instantiatedPrefab.transform.position, (int)instantiatedPrefab.transform.rotation.eulerAngles.y);
                            }

                            return true;

                        }
                        else
                        {
                            Debug.Log("fail3");
                        }
                    }
                    else
                    {
                        Debug.Log("fail2");
                    }
                }
                else
                {
                    Debug.Log("fail1");
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the preview onto the snapped cell centre over a house and applies the table lift.
        /// It then tints the preview green when the footprint fits at the current rotation and red
        /// otherwise. Away from any house the preview sits at the raw position in red. Does nothing
        /// when there is no preview.
        /// </summary>
        public void UpdateConstructablePrefabPosition(Vector3 terrainPosition, Vector3? pointerPosition = null)
        {
            Vector3? nullableFromTopPosition = null;
            var houseTerrfromTop = RaycastsHandler.instance.RaycastHouseTerrainFromTop(terrainPosition, out nullableFromTopPosition);


            if (constructionPreviewInstantiatedPrefab != null)
            {
                if (houseTerrfromTop != null)
                {

                    var houseTerrainSnappedCoordinates = GetHouseSnappedTerrainCoordinates(terrainPosition, houseTerrfromTop);
                    if (houseTerrainSnappedCoordinates != null)
                    {
                        constructionPreviewInstantiatedPrefab.transform.position = new Vector3(houseTerrainSnappedCoordinates.Value.x, nullableFromTopPosition.Value.y, houseTerrainSnappedCoordinates.Value.y);
                        if (instance.GetCtblPrefabTemplate(constructablePrefabId).layer == ConstructionTerrain.HouseLayer.TABLE)
                        {

                            var resultsRaycastAll = RaycastsHandler.instance.RaycastAllFromTop(constructionPreviewInstantiatedPrefab.transform.position);

                            foreach (var kvpRaycastAll in resultsRaycastAll)
                            {
                                if (kvpRaycastAll.Key.GetComponent<ConstructableTable>() != null)
                                {
                                    constructionPreviewInstantiatedPrefab.transform.position = new Vector3(constructionPreviewInstantiatedPrefab.transform.position.x, kvpRaycastAll.Value.y, constructionPreviewInstantiatedPrefab.transform.position.z);
                                }
                            }
                        }
                    }



                    var constructableId = constructablePrefabId;
                    var prefabTemplate = constructionTemplates.Single(x => x.id == constructableId);

                    if (prefabTemplate == null)
                    {
                        Debug.LogError("prefab undefined for id : " + constructableId);
                    }


                    // Cell index from the terrain's min corner: a terrain centred at x 10 with 8
                    // cells has min 6, so x 8.7 gives (int)2.7 = 2.
                    int cellX = (int)(terrainPosition.x - (houseTerrfromTop.transform.position.x - houseTerrfromTop.cellsXLength / 2f));
                    int cellZ = (int)(terrainPosition.z - (houseTerrfromTop.transform.position.z - houseTerrfromTop.cellsZLength / 2f));

                    if (houseTerrfromTop.CanFitCells(cellX, cellZ, prefabTemplate.w, prefabTemplate.h, getPrefabDirectionCode((int)currentPrefabRotationY), prefabTemplate.layer))
                    {

                        //green
                        SetColorDefault(constructionPreviewInstantiatedPrefab);


                    }
                    else
                    {
                        //red
                        SetColorNotAllowed(constructionPreviewInstantiatedPrefab);
                    }
                }
                else
                {
                    //red
                    constructionPreviewInstantiatedPrefab.transform.position = terrainPosition;
                    SetColorNotAllowed(constructionPreviewInstantiatedPrefab);
                }
            }
        }

        /// <summary>
        /// True only when the x/z of terrainPosition lie inside the terrain's rectangle centred on
        /// its transform; y is ignored and the prefab must carry a ConstructableBase.
        /// </summary>
        public bool CanPlaceConstructableInTerrain(GameObject instantiatedPrefab, Vector3 terrainPosition, ConstructionTerrain houseTerr)
        {
            if (instantiatedPrefab != null && houseTerr != null && instantiatedPrefab.GetComponent<ConstructableBase>() != null)
            {


                Rect boundingRect = new Rect(new Vector2(houseTerr.transform.position.x - houseTerr.cellsXLength / 2f, houseTerr.transform.position.z - houseTerr.cellsZLength / 2f), new Vector2(houseTerr.cellsXLength, houseTerr.cellsZLength));

                if (boundingRect.Contains(new Vector2(terrainPosition.x, terrainPosition.z)))
                {
                    return true;
                }


            }

            return false;
        }

        /// <summary>
        /// Example: a terrain centred at x 10 with 8 cells gives minX 6; x 8.7 truncates to 2, plus
        /// 0.5 gives 2.5, returning 8.5. Returns null for a null terrain.
        /// </summary>
        public Vector2? GetHouseSnappedTerrainCoordinates(Vector3 terrainPosition, ConstructionTerrain houseTerr)
        {
            if (houseTerr != null)
            {

                var minX = houseTerr.transform.position.x - houseTerr.cellsXLength / 2;
                var minZ = houseTerr.transform.position.z - houseTerr.cellsZLength / 2;

                var x = (int)(terrainPosition.x - minX) + 0.5f;
                var z = (int)(terrainPosition.z - minZ) + 0.5f;

                return new Vector2(minX + x, minZ + z);
            }
            else
            {
                Debug.LogError("getting coords from invalid house");
                return null;
            }
        }
        /// <summary>
        /// Same arithmetic as GetHouseSnappedTerrainCoordinates but returns the cell index itself:
        /// 8.7 in that example gives 2.
        /// </summary>
        public Vector2? GetHouseSnappedCellCoordinates(Vector3 terrainPosition, ConstructionTerrain houseTerr)
        {
            if (houseTerr != null)
            {

                var minX = houseTerr.transform.position.x - houseTerr.cellsXLength / 2;
                var minZ = houseTerr.transform.position.z - houseTerr.cellsZLength / 2;

                var x = (int)(terrainPosition.x - minX);
                var z = (int)(terrainPosition.z - minZ);

                return new Vector2(x, z);
            }
            else
            {
                Debug.LogError("getting coords from invalid house");
                return null;
            }
        }

        /// <summary>
        /// Called before each new preview and from StopBuildingMode, so at most one preview exists.
        /// </summary>
        public void RemoveConstructablePrefabIfExists()
        {
            if (constructionPreviewInstantiatedPrefab != null)
            {
                AudioHandler.instance.Play2DSound(821);
                Destroy(constructionPreviewInstantiatedPrefab);
                constructionPreviewInstantiatedPrefab = null;
            }
        }





        /// <summary>
        /// Builds the preview under this transform. It stops its particles and audio, swaps in the
        /// preview material and applies the current rotation. It flags the preview so its scripts
        /// treat it as one, then places it at the cursor's terrain hit.
        /// </summary>
        public void StartDisplayingConstructablePrefab(int constructableId)
        {
            RemoveConstructablePrefabIfExists();

            constructionPreviewTemplate = constructionTemplates.Single(x => x.id == constructableId);

            if (constructionPreviewTemplate == null)
            {
                Debug.LogError("prefab undefined for id : " + constructableId);
            }

            var instantiatedPrefab = Instantiate(Resources.Load("ConstructionBuilds/" + constructionPreviewTemplate.id, typeof(GameObject)), transform) as GameObject;

            var partSystems = instantiatedPrefab.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem part in partSystems)
            {
                part.Clear();
                part.Stop();
            }

            var audiosources = instantiatedPrefab.GetComponentsInChildren<AudioSource>();
            foreach (var audiosource in audiosources)
            {
                audiosource.Stop();
                audiosource.enabled = false;
            }


            SetupPreviewPrefabColors(instantiatedPrefab);


            instantiatedPrefab.transform.SetParent(this.transform);
            instantiatedPrefab.transform.Rotate(new Vector3(0, currentPrefabRotationY, 0));

            var previewAnimation = instantiatedPrefab.GetComponent<POHFurnitureAnimation>();
            if (previewAnimation != null)
            {
                previewAnimation.preview = true;
            }
            instantiatedPrefab.GetComponent<ConstructableBase>().preview = true;
            instantiatedPrefab.GetComponent<ConstructableBase>().prefabId = constructableId;


            var mousemacho = RaycastsHandler.instance.RaycastTerrainFromCursor(Input.mousePosition);
            AudioHandler.instance.Play2DSound(820);
            if (mousemacho != null)
            {
                instantiatedPrefab.transform.position = (Vector3)mousemacho;
            }
            else
            {
                // With no terrain under the cursor, the preview is parked far from the play area
                // until UpdateConstructablePrefabPosition moves it.
                instantiatedPrefab.transform.position = new Vector3(-100000, 0, -100000);
            }




            constructionPreviewInstantiatedPrefab = instantiatedPrefab;
        }

        /// <summary>
        /// Each renderer keeps its slot count, but every slot gets the shared preview material.
        /// </summary>
        public void SetupPreviewPrefabColors(GameObject prefab)
        {
            if (prefab != null)
            {
                if (material_constructablePreview == null)
                {
                    material_constructablePreview = Resources.Load<Material>("ConstructablePreviewMaterial") as Material;
                }

                Renderer[] renderers = prefab.GetComponentsInChildren<Renderer>();

                if (renderers != null && renderers.Length > 0)
                {
                    foreach (Renderer renderer in renderers)
                    {
                        var tmpMaterialList = new List<Material>();
                        for (int i = 0; i < renderer.materials.Length; i++)
                        {
                            tmpMaterialList.Add(material_constructablePreview);
                        }

                        renderer.materials = tmpMaterialList.ToArray();
                    }
                }
            }
        }


        public void SetColorNotAllowed(GameObject prefab)
        {
            // The colour is set on the shared material, so the prefab argument does not affect the
            // result; dark red at alpha 0.7.
            material_constructablePreview.SetColor("_Color", new Color(0.4f, 0.0f, 0.0f, 0.7f));
        }

        public void SetColorDefault(GameObject prefab)
        {
            material_constructablePreview.SetColor("_Color", new Color(0.0f, 0.4f, 0.0f, 0.7f));
        }


        //SHOP START
        public void StartBuildingMode(ItemHandler.Item item)
        {
            // The item's typeId serves as the template id and as the inventory item consumed on
            // placement; pick-up returns template.id as the item.
            int template = item.typeId;
            Debug.Log(">>>>>>>>>>>>>>>>>> starting building mode using template: " + template);
            isBuildingModeEnabled = true;
            this.constructablePrefabId = template;
            constructableItemTypeId = item.typeId;
            StartDisplayingConstructablePrefab(template);
        }

        public void RotatePreviewPrefab(int dir)
        {
            if (constructionPreviewInstantiatedPrefab != null)
            {
                // 1×1 pieces turn in 45° steps; larger ones turn in 90° steps so their footprint
                // stays on the grid. The sign of dir sets the direction.
                if (constructionPreviewTemplate.h == 1 && constructionPreviewTemplate.w == 1)
                {
                    constructionPreviewInstantiatedPrefab.transform.Rotate(new Vector3(0, dir * 45, 0));
                }
                else
                {
                    constructionPreviewInstantiatedPrefab.transform.Rotate(new Vector3(0, dir * 90, 0));
                }
                // Reading eulerAngles back keeps the stored angle in the 0–360 range.
                currentPrefabRotationY = constructionPreviewInstantiatedPrefab.transform.eulerAngles.y;
            }
        }


        //SHOP END
        public void StopBuildingMode()
        {
            isBuildingModeEnabled = false;
            currentPrefabRotationY = 0.0f;
            RemoveConstructablePrefabIfExists();
        }

        public bool buildingModeEnabled()
        {
            return isBuildingModeEnabled;
        }

        /// <summary>
        /// Parses Data/XMLs/Constructables.xml under Application.dataPath; XmlResolver is null so
        /// external entities are not resolved. Each child of &lt;constructables&gt; yields a
        /// template with id, width and height where present. Missing values stay at their defaults,
        /// and other template fields are left as constructed.
        /// </summary>
        public List<ConstructableTemplate> LoadConstructionTemplates()
        {

            TextAsset textfile_XML = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Data/XMLs/Constructables.xml")));

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;

            xmlDocument.LoadXml(textfile_XML.text);

            var tmpTemplateList = new List<ConstructableTemplate>();

            string xmlPath = "";
            foreach (XmlNode node in xmlDocument["constructables"].ChildNodes)
            {
                ConstructableTemplate template = new ConstructableTemplate();



                xmlPath = "id";
                if (Utils.hasXmlInt(node, xmlPath))
                {
                    template.id = Utils.getXmlInt(node, xmlPath);
                }

                xmlPath = "width";
                if (Utils.hasXmlInt(node, xmlPath))
                {
                    template.w = Utils.getXmlInt(node, xmlPath);

                }

                xmlPath = "height";
                if (Utils.hasXmlInt(node, xmlPath))
                {
                    template.h = Utils.getXmlInt(node, xmlPath);

                }


                tmpTemplateList.Add(template);



            }

            return tmpTemplateList;
        }

        public ConstructableTemplate GetCtblPrefabTemplate(int constructableId)
        {
            // Unlike Single, SingleOrDefault returns null when no template matches, so callers can
            // check for null.
            var template = constructionTemplates.SingleOrDefault(x => x.id == constructableId);

            if (template == null)
            {
                Debug.LogError("Const template " + constructableId + " not found!!!!!!!!!!!!!!!! wtf!!!!!");
            }
            return template;
        }

        /// <summary>
        /// Picks up a piece only in an unlocked house; otherwise it posts a chat message. It clears
        /// the piece's cells, returns the item, destroys the object, plays sounds, removes the
        /// database record by GameObject name, and schedules the pathing refresh.
        /// </summary>
        public void InteractConstructable(ConstructableBase constBase, InteractionAction action)
        {
            if (constBase != null)
            {
                ConstructableTemplate template = GetCtblPrefabTemplate(constBase.prefabId);

                if (template != null)
                {
                    if (action == InteractionAction.PICK_UP)
                    {
                        ConstructionTerrain houseTerr = constBase.terrain;

                        if (houseTerr != null)
                        {



                            //check if player owns this house!
                            if (PlayerHouseHandler.instance.unlockedHouses.Contains(houseTerr.playerHouse.uniqueId))
                            {


                                //Get house cell coords snapped
                                Vector2? houseCoords = GetHouseSnappedCellCoordinates(constBase.transform.position, houseTerr);
                                int cellX = (int)houseCoords.Value.x;
                                int cellZ = (int)houseCoords.Value.y;
                                // The direction code comes from the object's current rotation,
                                // which matches the code used when its cells were marked.
                                constBase.terrain.ClearCellsData(cellX, cellZ, template.w, template.h, getGoDirectionCode(constBase.gameObject), template.layer);

                                //add item to player inventory
                                UI_Inventory.instance.AddItem(template.id, 1, true);
                                // The ConstructableBase sits on the instantiated prefab root,
                                // so that object is destroyed.
                                Destroy(constBase.gameObject);
                                AudioHandler.instance.Play2DSound(819);
                                if (template.removeSfx.Count > 0)
                                {
                                    AudioHandler.instance.Play2DSound((int)Utils.PickRandomIntFromList(template.removeSfx));
                                }
                                //delete from database
                                PlayerHouseHandler.instance.RemoveFurniture(houseTerr.playerHouse.uniqueId, constBase.gameObject.name);

                                StartCoroutine("ForceUpdateMapAfterDelay");
                            }
                            else
                            {
                                UI_Chatbox.instance.AddChatMessage("Cannot remove furniture. This is not your house.", UI_Chatbox.MessageType.gameplay);
                            }
                        }
                        else
                        {
                            Debug.LogError("Invalid house for constructable!");
                        }
                    }
                }
            }
        }
    }
}
