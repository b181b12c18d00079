using System.Collections.Generic;
using UnityEngine;

namespace OpenWorld
{
    /// <summary>
    /// Holds the settings for the open-world tiles; the instance is set in Awake.
    /// </summary>
    public class OpenWorld : MonoBehaviour
    {
        public static OpenWorld instance;

        /// <summary>
        /// y coordinate of the camera when a tile is focused
        /// </summary>
        [Tooltip("Y coordinate of the camera when a tile is focused")]
        public int cameraHeight = 100;

        //Tile coordinates and scene name
        public Dictionary<Vector2, string> sceneList = new Dictionary<Vector2, string>();

        public Transform player;

        public static int zone;

        /// <summary>
        /// Size of world 
        /// </summary>
        public int worldSize;

        /// <summary>
        /// Size of the tiles, for planes this is 500 since its 500 by 500 in size
        /// </summary>
        public int tileSize;
        /// <summary>
        /// Both path getters return this same folder, so the base scene path is the tile folder
        /// too.
        /// </summary>
        public const string PathToTiles = "Assets/_GameAssets/Scenes/Tiles/";

        void Awake()
        {
            instance = this;
        }

        public static string GetPathToTiles()
        {
            return PathToTiles;
        }

        public static string GetPathToBaseScene()
        {
            return PathToTiles;
        }
    }
}
