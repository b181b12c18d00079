/*
 * Keeps an occupancy grid for one house floor, keyed by layer and cell, and loads the house's
 * saved furniture into it. The grid size comes from the object's scale on wake. On Start the
 * renderer is hidden, blocker markers are recorded, and saved pieces are re-added through
 * ConstructablesHandler in two passes. CanFitCells, AddConstructable and ClearCellsData all use
 * GetCellsFromPosSizeDir to turn an anchor, a size and a direction into cells.
 */
using Assets.Scripts.Handlers;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Assets.Scripts.Construction
{
    [RequireComponent(typeof(Collider))]
    public class ConstructionTerrain : MonoBehaviour
    {
        public enum HouseLayer
        {
            FLOOR,
            TABLE,
            NO_SPACE,
            BLOCKER,
            RUG,
            WALL
        }

        /// <summary>
        /// One grid cell together with the layer it is claimed on.
        /// </summary>
        public struct ConstructableCell
        {
            public ConstructableCell(int x, int z, HouseLayer layer)
            {
                this.x = x;
                this.z = z;
                this.layer = layer;
            }

            public int x;
            public int z;
            public HouseLayer layer;
        }

        public int cellsXLength;
        public int cellsZLength;
        public PlayerHouse playerHouse;

        /// <summary>
        /// Keys look like "LAYER@x@z". A piece appears once for every cell it covers, and blocker
        /// entries hold a null value.
        /// </summary>
        public Dictionary<string, ConstructableBase> cellsData = new Dictionary<string, ConstructableBase>();

        private void Awake()
        {
            // Cell counts are the world scale truncated, so a scale of 10.7 gives 10 cells.
            cellsXLength = (int)transform.lossyScale.x;
            cellsZLength = (int)transform.lossyScale.z;
        }

        private void Start()
        {
            if (GetComponent<Renderer>() != null)
            {
                GetComponent<Renderer>().enabled = false;
            }
            RegisterBlockers();
            playerHouse = GetComponentInParent<PlayerHouse>();
            // Non-table pieces go in the first pass and TABLE-layer pieces in the second, so the
            // surfaces those pieces may rest on exist before them.
            foreach (var furniture in PlayerHouseHandler.instance.GetFurnitureForHouse(playerHouse.uniqueId))
            {
                if (ConstructablesHandler.instance.GetCtblPrefabTemplate(furniture.itemId).layer != HouseLayer.TABLE)
                {
                    Debug.Log("adding1 " + furniture.itemId);
                    ConstructablesHandler.instance.AddConstructable(furniture.itemId, furniture.pos, furniture.rot, furniture.uniqueId, true);
                }
            }
            Debug.Log("finished adding normal items, next table items!!!!");
            foreach (var furniture in PlayerHouseHandler.instance.GetFurnitureForHouse(playerHouse.uniqueId))
            {
                if (ConstructablesHandler.instance.GetCtblPrefabTemplate(furniture.itemId).layer == HouseLayer.TABLE)
                {
                    Debug.Log("adding table item " + furniture.itemId + " " + furniture.uniqueId);
                    ConstructablesHandler.instance.AddConstructable(furniture.itemId, furniture.pos, furniture.rot, furniture.uniqueId, true);
                }
            }
        }

        public void RegisterBlockers()
        {
            // The search starts at the parent, so blockers that sit beside the terrain object are
            // found too.
            ConstructionBlocker[] blocker = transform.parent.GetComponentsInChildren<ConstructionBlocker>();

            if (blocker == null || blocker.Length == 0)
            {
                return;
            }

            foreach (ConstructionBlocker blck in blocker)
            {
                // A null result registers nothing, but removeOnStart still destroys the blocker.
                Vector2? cellCoordinates = ConstructablesHandler.instance.GetHouseSnappedCellCoordinates(blck.transform.position, this);

                if (cellCoordinates != null)
                {
                    // The Vector2's y component carries the grid z coordinate.
                    AddBlockerToCell((int)cellCoordinates.Value.x, (int)cellCoordinates.Value.y, HouseLayer.BLOCKER, null);
                }

                if (blck.removeOnStart)
                {
                    Destroy(blck.gameObject);
                }
            }
        }

        public void AddBlockerToCell(int x, int z, HouseLayer layer, ConstructableBase constructable)
        {
            // A duplicate key is ignored, and the first entry is kept.
            if (!cellsData.ContainsKey(getCellDataString(x, z, layer)))
            {
                cellsData.Add(getCellDataString(x, z, layer), constructable);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if any covered cell is already keyed on that layer, so the
        /// footprint must be checked first, as CanFitCells does.
        /// </summary>
        public void AddConstructable(int x, int z, int w, int h, int direction, HouseLayer layer, ConstructableBase constructable)
        {
            List<ConstructableCell> constructableCells = GetCellsFromPosSizeDir(x, z, w, h, direction, layer);

            foreach (ConstructableCell ctblCell in constructableCells)
            {
                cellsData.Add(getCellDataString(ctblCell.x, ctblCell.z, ctblCell.layer), constructable);
            }
        }

        public void ClearCellsData(int x, int z, int w, int h, int direction, HouseLayer layer)
        {
            List<ConstructableCell> constructableCells = GetCellsFromPosSizeDir(x, z, w, h, direction, layer);

            foreach (ConstructableCell ctblCell in constructableCells)
            {
                // Removing a missing key does nothing, and a present key is removed whichever
                // piece owns it.
                cellsData.Remove(getCellDataString(ctblCell.x, ctblCell.z, ctblCell.layer));
            }
        }

        public bool IsCellOccupied(int x, int z, HouseLayer layer)
        {
            // A NO_SPACE piece never collides, not even with blockers.
            if (layer == HouseLayer.NO_SPACE)
                return false;
            // A blocker in the cell blocks every other layer.
            if (cellsData.ContainsKey(getCellDataString(x, z, HouseLayer.BLOCKER)))
            {
                return true;
            }

            // An entry whose value is null counts as free on its own layer.
            return cellsData.ContainsKey(getCellDataString(x, z, layer)) && cellsData[getCellDataString(x, z, layer)] != null;
        }

        public bool CanFitCells(int x, int z, int w, int h, int direction, HouseLayer layer)
        {
            // A zero width or height is logged as an error and rejected.
            if (w == 0 || h == 0)
            {
                Debug.LogError("invalid cell size!");
                return false;
            }

            List<ConstructableCell> constructableCells = GetCellsFromPosSizeDir(x, z, w, h, direction, layer);

            foreach (ConstructableCell ctblCell in constructableCells)
            {
                // A single cell outside the grid is enough to reject the whole footprint.
                if (!cellCoordInTerrain(ctblCell.x, ctblCell.z))
                {
                    return false;
                }

                if (IsCellOccupied(ctblCell.x, ctblCell.z, layer))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Direction 0, or any value other than 1 to 3, grows the footprint toward +x and +z from
        /// the anchor. For w=2 and h=3 at (5,5): direction 0 covers x 5–6 and z 5–7, direction 1
        /// covers x 5–7 and z 5–4, direction 2 covers x 5–4 and z 5–3, and direction 3 covers x 5–3
        /// and z 5–6. The anchor cell is always included.
        /// </summary>
        public List<ConstructableCell> GetCellsFromPosSizeDir(int x, int z, int w, int h, int direction, HouseLayer layer)
        {
            List<ConstructableCell> cells = new List<ConstructableCell>();

            if (w == 0 || h == 0)
            {
                Debug.LogError("invalid cell size!");
                return cells;
            }

            //up
            int temp = h;
            if (direction == 1)
            {
                h = -w;
                w = temp;
            }
            //down
            else if (direction == 2)
            {
                h = -h;
                w = -w;
            }
            //left
            if (direction == 3)
            {
                h = w;
                w = -temp;
            }

            // The sign of w and h sets a step of +1 or −1, and the loops add |w|×|h| cells.
            for (int i = 0; i < Mathf.Abs(w); i++)
            {
                for (int j = 0; j < Mathf.Abs(h); j++)
                {
                    cells.Add(new ConstructableCell(x + i * System.Math.Sign(w), z + j * System.Math.Sign(h), layer));
                }
            }
            return cells;
        }

        private bool cellCoordInTerrain(int x, int z)
        {
            // Valid cells run from 0 to cellsXLength−1 and from 0 to cellsZLength−1.
            if (x >= 0 && x < cellsXLength && z >= 0 && z < cellsZLength)
            {
                return true;
            }
            return false;
        }

        private string getCellDataString(int x, int z, HouseLayer layer)
        {
            // For example, TABLE at cell (3,4) gives "TABLE@3@4".
            return layer.ToString() + "@" + x.ToString() + "@" + z.ToString();
        }

        public ConstructableBase GetConstructableFromCell(int x, int z, HouseLayer layer)
        {
            // Returns null both for an empty cell and for a blocker entry.
            if (cellsData.ContainsKey(getCellDataString(x, z, layer)))
            {
                return cellsData[getCellDataString(x, z, layer)];
            }
            return null;
        }

        public List<ConstructableBase> GetConstructablesFromCell(int x, int z)
        {
            List<ConstructableBase> ctbls = new List<ConstructableBase>();
            // Checks each layer in declaration order, so the result can contain a null from a
            // blocker entry.
            foreach (HouseLayer layer in (HouseLayer[])System.Enum.GetValues(typeof(HouseLayer)))
            {
                if (cellsData.ContainsKey(getCellDataString(x, z, layer)))
                    ctbls.Add(cellsData[getCellDataString(x, z, layer)]);
            }

            return ctbls;
        }

        public List<ConstructableBase> GetAllConstructables()
        {
            // A piece is stored once for every cell it covers, so the set cuts it down to one
            // entry, and all blocker entries together add a single null.
            List<ConstructableBase> constructables = cellsData.Values.ToList();
            HashSet<ConstructableBase> constructs = new HashSet<ConstructableBase>();

            foreach (var item in constructables)
            {
                constructs.Add(item);
            }

            return constructs.ToList();
        }
    }
}
