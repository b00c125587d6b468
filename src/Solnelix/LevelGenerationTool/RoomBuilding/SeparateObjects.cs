/*
 * Decides whether an object placed on the region grid may stay. When the object starts, or when it
 * gets OnGenerationComplete (each path has its own flag), it converts its position to a region
 * node. It then checks that node against each separation group named in ListIndices, using the
 * matching distance in separationDistances, and optionally checks for nearby doors. If every check
 * passes, it registers itself in each group's list in SeparateObjectsManager and spawns one random
 * prefab as a child; if any check fails, it destroys its own GameObject at once. Objects
 * registered earlier are what later objects are measured against, so the order in which objects
 * run their checks decides which ones survive.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool.Regions;

namespace Solnelix.LevelGenerationTool.RoomBuilding
{
	[System.Serializable]
	public sealed class SeparateObjects : MonoBehaviour
	{
		/// <summary>
		/// Grid radius around this node that must hold no door when checkDoors is set.
		/// </summary>
		[SerializeField] int doorDistance;

		GameObject spawnedObject;

		/// <summary>
		/// Indices into SeparateObjectsManager.Instance.separatedObjects, paired by position with
		/// separationDistances, so both lists need the same length.
		/// </summary>
		public List<int> ListIndices = new List<int>();

		/// <summary>
		/// Check to see if there is a door attached.
		/// </summary>
		[SerializeField] public bool checkDoors;

		/// <summary>
		/// Spawn this object on generation completion?
		/// </summary>
		[SerializeField] bool onGenComp = false;

		/// <summary>
		/// Candidate prefabs; one is chosen uniformly once the checks pass.
		/// </summary>
		[SerializeField] List<GameObject> spawnObject = new List<GameObject>();

		[SerializeField] public List<int> separationDistances = new List<int>();

		/// <summary>
		/// Grid node worked out during the check; later objects compare their own nodes against
		/// this value.
		/// </summary>
		Vector3 regionNode = Vector3.zero;
		bool[] eachSpawnCheck;

		/// <summary>
		/// Have to check on level generation complete or on the start of the level.
		/// </summary>
		[SerializeField] bool checkOnStart = true;

		/// <summary>
		/// Whether this object can be kept.
		/// </summary>
		bool finalSpawnCheck = true;

		void Start()
		{
			if (checkOnStart == true)
			{
				CheckObjectSeparation();
			}
		}
		/// <summary>
		/// Actions to be performed after generation.
		/// </summary>
		void OnGenerationComplete()
		{
			if (onGenComp == true)
			{
				CheckObjectSeparation();
			}
		}

		void CheckObjectSeparation()
		{
			// With no object names in the manager, both lists are emptied and the object is kept
			// without registering or spawning anything.
			if (SeparateObjectsManager.Instance.objectNames.Count == 0)
			{
				// k-- then k++ leaves k at 0, so each pass removes the first element until the
				// list is empty.
				for (int k = 0; k < ListIndices.Count; k--, k++)
				{
					ListIndices.RemoveAt(k);
				}
				for (int k = 0; k < separationDistances.Count; k--, k++)
				{
					separationDistances.RemoveAt(k);
				}
				return;
			}
			// Should be where this object has been spawned.
			RegionNode = RegionManager.Instance.ConvertPointToRegionNode(gameObject.transform.position);
			eachSpawnCheck = new bool[ListIndices.Count];
			// Iterate through the objects that should be separated.
			for (int k = 0; k < ListIndices.Count; k++)
			{
				// Any single failed group marks the node as unusable for this object.
				if (CheckNodeForObj(RegionNode, ListIndices[k], separationDistances[k], checkDoors, doorDistance) == false)
				{
					eachSpawnCheck[k] = false;
				}
				else
				{
					eachSpawnCheck[k] = true;
				}
			}

			for (int i = 0; i < eachSpawnCheck.Length; i++)
			{
				if (eachSpawnCheck[i] == false)
				{
					finalSpawnCheck = false;
				}
			}

			if (finalSpawnCheck == true)
			{
				for (int k = 0; k < ListIndices.Count; k++)
				{
					// Registering in every group makes later objects keep their distance from this
					// one.
					SeparateObjectsManager.Instance.separatedObjects[ListIndices[k]].wrappedList.Add(this);
				}

				if (spawnObject.Count > 0)
				{
					spawnedObject = Instantiate(spawnObject[UnityEngine.Random.Range(0, spawnObject.Count)], transform.position, transform.rotation);
					spawnedObject.transform.parent = transform;
				}
			}
			else
			{
				// DestroyImmediate removes the object now rather than at the end of the frame.
				DestroyImmediate(gameObject);
			}
		}

		/// <summary>
		/// Goes through all of the names on the list to see if the object should skip this block or not.
		/// </summary>
		/// <returns><c>true</c>, if iteration of the nodes <c>false</c> otherwise.</returns>
		/// <param name="_regionNode">Region node.</param>
		/// <param name="_listIndex">List index.</param>
		/// <param name="_sepDis">Separation distance.</param>
		public static bool CheckNodeForObj(Vector3 _regionNode, int _listIndex, int _sepDis, bool _checkDoors, int _doorDistance)
		{
			if (ShouldSkipNode(SeparateObjectsManager.Instance.separatedObjects[_listIndex].wrappedList, _sepDis, _regionNode, _checkDoors, _doorDistance) == true)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true when the node is blocked. Doors are tested first, then every registered
		/// object is tested over a diamond of nodes, |dx|+|dz| &lt;= distance on the same y. For
		/// distance 2 that is dx=±2 with dz=0, dx=±1 with dz in -1..1, and dx=0 with dz in -2..2.
		/// </summary>
		public static bool ShouldSkipNode(List<SeparateObjects> _objectsList, int _distanceBetweenObjs, Vector3 _node, bool _checkDoors, int _doorDistance)
		{
			// For each node, check the distance around it that cannot have the same spawned object.
			int increment = 0;
			Vector3 node = _node;

			if (_checkDoors == true && CheckForDoors(_doorDistance, node) == true)
			{
				return true;
			}

			for (int k = 0; k < _objectsList.Count; k++)
			{
				increment = 0;
				for (int x = _distanceBetweenObjs; x >= 0; x--)
				{
					for (int z = -increment; z <= increment; z++)
					{
						if (_objectsList[k].RegionNode == new Vector3(node.x + x, node.y, node.z + z))
						{
							return true;
						}
						if (_objectsList[k].RegionNode == new Vector3(node.x - x, node.y, node.z + z))
						{
							return true;
						}
					}
					increment++;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans the same diamond as ShouldSkipNode and asks RoomAppendageData whether a DoorData
		/// sits on any of those nodes, with any orientation.
		/// </summary>
		static bool CheckForDoors(int _distanceBetweenObjs, Vector3 _node)
		{
			int increment = 0;
			Vector3 node = _node;

			for (int x = _distanceBetweenObjs; x >= 0; x--)
			{
				for (int z = -increment; z <= increment; z++)
				{
					if (RoomAppendageData.CheckAppendageList<DoorData>(new Vector3(node.x + x, node.y, node.z + z), Orientation.None) == true)
					{
						return true;
					}
					if (RoomAppendageData.CheckAppendageList<DoorData>(new Vector3(node.x - x, node.y, node.z + z), Orientation.None) == true)
					{
						return true;
					}
				}
				increment++;
			}

			return false;
		}

		public Vector3 RegionNode
		{
			get { return regionNode; }
			set { regionNode = value; }
		}
		public int DoorDistance
		{
			get { return doorDistance; }
		}
	}
}
