/*
 * Exposes the serialized room prefab list read-only through a singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.Helper;


namespace Solnelix.LevelGenerationTool
{
    public class RoomsManager : MonoBehaviour
    {

        private static RoomsManager manager;

        [SerializeField]
        private List<GameObject> roomPrefabs;

        public List<GameObject> RoomPrefabs
        {
            get
            {
                return roomPrefabs;
            }
        }
        public static RoomsManager Instance
        {
            get
            {
                if (manager == null)
                { manager = GameObject.Find("Rooms").GetComponent<RoomsManager>(); }
                return manager;
            }
        }
    }
}
