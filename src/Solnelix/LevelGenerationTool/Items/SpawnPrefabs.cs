/*
 * Spawns prefabs from prioritised item collections into spawn zones placed relative to this
 * object. SpawnItems runs on enable when autoSpawn is set, or on RoomInitialised when it is not.
 * It prepares a shared helper transform, re-rolls random priorities, sorts the collections by
 * ascending priority and spawns each one in turn. Within a collection, items with a forced minimum
 * count go first, then random picks up to a rolled count. SetUpNewObject builds position, rotation
 * and scale from the item's own overrides or the collection defaults, instantiates the prefab
 * relative to this transform, renames it, parents it and records its separation radius. spawnGO,
 * newObject and leverObject are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool.Helper;
using System.Linq;

namespace Solnelix.LevelGenerationTool.Items
{
	/// <summary>
	/// Spawn the specified items within the specified spawnzones.
	/// </summary>
	public sealed class SpawnPrefabs : MonoBehaviour
	{
		/// <summary>
		/// The item collections.
		/// </summary>
		public List<ItemCollection> itemCollections;

		// holds the separation radii of the prefabs spawned by this instance
		List<ItemSpawnRadius> separation;
		/// <summary>
		/// The spawn g.
		/// </summary>
		static GameObject spawnGO;
		/// <summary>
		/// The previous room.
		/// </summary>
		GameObject previousRoom;
		/// <summary>
		/// The object.
		/// </summary>
		GameObject obj;
		/// <summary>
		/// Automatically spawn the items?
		/// </summary>
		public bool autoSpawn = true;
		/// <summary>
		/// The new object.
		/// </summary>
		static GameObject newObject;

		/// <summary>
		/// Set by each SetUpNewObject call that spawns an object tagged Lever: it holds the last
		/// lever spawned.
		/// </summary>
		static GameObject leverObject;

		/// <summary>
		/// What GetSpawnPosition returns when it finds no point: not a position, so a point at this
		/// object's origin still spawns.
		/// </summary>
		static readonly Vector3 noSpawnPosition = new Vector3(float.NaN, float.NaN, float.NaN);

		/// <summary>
		/// Enable or when the room has entered.
		/// </summary>
		void OnEnable()
		{
			// Together with RoomInitialised this gives exactly one spawn path for each value of
			// autoSpawn.
			if (autoSpawn == true)
			{
				SpawnItems();
			}
		}

		void RoomInitialised()
		{
			if (autoSpawn == false)
			{
				SpawnItems();
			}
		}

		///<summary>
		///<para>Spawning code gets executed</para>
		///</summary>
		public void SpawnItems()
		{
			// obj is the edit-mode temporary parent from the previous call; destroying it also
			// discards the objects spawned under it.
			if (obj != null)
			{
				DestroyImmediate(obj);
			}

			// Static helper created once and shared by all instances; GetSpawnPosition moves and
			// scales it for each zone it samples.
			if (spawnGO == null)
			{
				spawnGO = new GameObject("SPAWNGO");
			}

			// In play mode the helper sits under this object's parent. In edit mode a temporary
			// parent matching this transform is created, and it also receives the spawned objects.
			if (Application.isPlaying == true)
			{
				spawnGO.transform.parent = transform.parent;
			}
			else
			{
				// make the temp
				obj = new GameObject("TempSpawnPrefabParent - DELETE");
				obj.transform.position = transform.position;
				obj.transform.rotation = transform.rotation;
				// then parent
				spawnGO.transform.parent = obj.transform;
			}
			// make a new value
			separation = new List<ItemSpawnRadius>();
			// and count every item's spawns from none again
			foreach (ItemCollection itemCollection in itemCollections)
			{
				foreach (SpawnItem item in itemCollection.items) { item.itemSettings.spawnCount = 0; }
			}


			// update priority if needed
			for (int k = 0; k < itemCollections.Count; k++)
			{
				if (itemCollections[k].settings.randomPriority == true)
				{
					// The integer Random.Range excludes its maximum, so the +1 makes maxPriority
					// reachable; min 1 and max 3 can give 1, 2 or 3.
					itemCollections[k].settings.priority = UnityEngine.Random.Range(itemCollections[k].settings.minPriority, itemCollections[k].settings.maxPriority + 1);
				}
			}
			// now order them
			itemCollections = itemCollections.OrderBy(x => x.settings.priority).ToList();


			// Collections run in ascending priority order; OrderBy is stable, so equal priorities
			// keep their list order. Earlier collections add their separation entries before later
			// ones spawn.
			for (int k = 0; k < itemCollections.Count; k++)
			{
				if (itemCollections.Count > 0)
				{
					SpawnItemCollection(itemCollections[k]);
				}
			}
		}
		/// <summary>
		/// Spawns the item collection.
		/// </summary>
		/// <param name="_collection">Collection.</param>
		public void SpawnItemCollection(ItemCollection _collection)
		{
			// first check that there are objects to spawn
			if (_collection.items.Count > 0)
			{
				// get a random number from the min and max spawn counts
				int spawnCount = UnityEngine.Random.Range(_collection.settings.minCount, _collection.settings.maxCount + 1);
				// FIRST do all the things that are bound
				for (int k = 0; k < _collection.items.Count; k++)
				{
					// Forced items spawn minSpawnCount copies first, and those copies come out of
					// the rolled count. A roll of 5 with two forced items of minimum 2 leaves 1
					// random spawn; a negative remainder skips the random loop.
					if (_collection.items[k].itemSettings.forceMinSpawnCount == true)
					{
						// get how many objects need to spawn
						int objsToSpawn = _collection.items[k].itemSettings.minSpawnCount;
						SpawnItem spawnItem = _collection.items[k];
						if (spawnItem.prefab != null)
						{
							// spawn the requested number
							for (int j = 0; j < objsToSpawn; j++)
							{
								// now set up the new object
								SetUpNewObject(spawnItem.prefab, _collection, spawnItem);
								// increment the spawn count for this item
								spawnItem.itemSettings.spawnCount++;
							}
							// subtract from the overall spawn count
							spawnCount -= objsToSpawn;
						}
					}
				}

				// Counts picks that land on an item already at its maximum. Each such pick retries
				// the same slot (k--), and the 11th one ends the loop.
				int break_Index = 0;
				// spawn spawnCount items
				for (int k = 0; k < spawnCount; k++)
				{
					// get a random spawn item
					SpawnItem spawnItem = GetSpawnObject(_collection);
					if (spawnItem == null)
					{
						Debug.LogWarning("here");
						GameObject emptyObject = new GameObject();
						emptyObject.name = "Empty_" + gameObject.name;
					}
					else if (spawnItem.itemSettings.forceMaxSpawnCount == true && spawnItem.itemSettings.spawnCount == spawnItem.itemSettings.maxSpawnCount)
					{
						break_Index++;
						if (break_Index > 10) { break; }
						k--;
					}
					else if (spawnItem.prefab != null)
					{
						// now set up the new object
						SetUpNewObject(spawnItem.prefab, _collection, spawnItem);
						// increment the spawn count for this item
						spawnItem.itemSettings.spawnCount++;
					}
				}
			}
		}
		/// <summary>
		/// Gets the spawn object.
		/// </summary>
		/// <returns>The spawn object.</returns>
		/// <param name="_collection">Collection.</param>
		public SpawnItem GetSpawnObject(ItemCollection _collection)
		{
			// first check to see if there are 0 items on this list
			if (_collection.items.Count == 0) { return null; }

			// With weighted chances, MathHelper.RandomSelection picks an index from the list of
			// item chances. With equal chances the index is drawn uniformly, possibly with one
			// extra slot.
			int index = 0;
			// don't have equal spawn chance
			if (_collection.settings.equalSpawnChance == false)
			{
				// make a list of all the objects' spawn chances
				List<float> chances = new List<float>();
				for (int j = 0; j < _collection.items.Count; j++)
				{
					chances.Add(_collection.items[j].itemSettings.chance);
				}
				// then find a selection 
				index = MathHelper.RandomSelection(chances);
			}
			// do have equal spawn chance
			else
			{
				// like, if _collection.items[0] is the player, don't add the extra item (which is null)
				if (_collection.items[0].prefab != null)
				{
					// When the first prefab is tagged Player, no extra slot is added; when the
					// first prefab is null, index stays 0.
					if (_collection.items[0].prefab.gameObject.tag != "Player")
					{
						// to give some equal chance of not spawning
						int extra = 1;
						index = UnityEngine.Random.Range(0, _collection.items.Count + extra);
					}
					else
					{
						Debug.LogWarning("player: " + _collection.items[0].prefab.gameObject.name);
						index = UnityEngine.Random.Range(0, _collection.items.Count);
					}
				}
			}

			// then relate it back 2 the SpawnItem object
			if (index >= _collection.items.Count)
			{
				// Maps the extra slot from the equal-chance branch onto the last item.
				index = _collection.items.Count - 1;
			}
			return _collection.items[index];
		}

		/// <summary>
		/// Gets the spawn position.
		/// </summary>
		/// <returns>The spawn position.</returns>
		/// <param name="_collection">Collection.</param>
		/// <param name="_item">Item.</param>
		public Vector3 GetSpawnPosition(ItemCollection _collection, SpawnItem _item)
		{
			// first check that there aren0t 0 spawnZones
			if (_collection.spawnZones.Count == 0) { return noSpawnPosition; }

			// Each pass picks a zone, fits the helper to it and samples a point. With
			// separateItems set, a point within the combined radii of a recorded spawn costs one
			// timeout step. Once the timeout is below 0 the next pass returns noSpawnPosition. With
			// itemTimeout 3, failures at 3, 2, 1 and 0 leave -1, and the fifth pass gives up.
			bool found = false;
			// set up searching vars
			int timeout = _collection.settings.itemTimeout;
			float radius = _collection.generalItemSettings.separationRadius;

			// item overrides this setting
			if (_item.itemSettings.forceSeparation == true)
			{
				radius = _item.itemSettings.separationRadius;
			}
			// quit if not found
			Vector3 returnPos = Vector3.zero;
			do
			{
				int index = 0; // will be index value

				// don't have equal spawn chance
				if (_collection.settings.equalSpawnZoneChance == false)
				{
					// make a list of all the objects' spawn chances
					List<float> chances = new List<float>();
					for (int j = 0; j < _collection.spawnZones.Count; j++)
					{
						chances.Add(_collection.spawnZones[j].chance);
					}
					// then find a selection 
					index = MathHelper.RandomSelection(chances);
				}
				// do have equal spawn chance
				else
				{
					// The chosen index is written to the item settings; MyGetSpawnPosition and
					// GetSpawnRotation later read the zone through it.
					index = UnityEngine.Random.Range(0, _collection.spawnZones.Count);
				}

				// actually set the index value
				_item.itemSettings.spawnZoneIndex = index;

				ItemSpawnZone itemSpawnZone = _collection.spawnZones[index];
				// set the spawnGO to be this localscale, only updating Y
				spawnGO.transform.localScale = new Vector3(transform.localScale.x, 0.01f, transform.localScale.z);
				// first set up the position
				spawnGO.transform.localPosition = itemSpawnZone.localPosition;
				// and now the rotation
				spawnGO.transform.localRotation = itemSpawnZone.localRotation;

				// evaluated stored value
				switch (itemSpawnZone.zoneType)
				{
					// Box and Sphere use the zone's full scale. Rectangle and Circle set Y scale
					// to 0, so the sample lies in the zone's plane. Point returns the zone's local
					// position directly, without using the helper.
					case SpawnZoneType.Box:
					spawnGO.transform.localScale = itemSpawnZone.localScale;
					returnPos = GeoHelper.PointInBox(spawnGO.transform);
					break;
					case SpawnZoneType.Circle:
					// adjust the spawnGO
					spawnGO.transform.localScale = new Vector3(itemSpawnZone.localScale.x, 0, itemSpawnZone.localScale.z);
					returnPos = GeoHelper.PointInCircle(spawnGO.transform);
					break;
					case SpawnZoneType.Point:
					spawnGO.transform.localScale = Vector3.one;
					returnPos = itemSpawnZone.localPosition;
					break;
					case SpawnZoneType.Rectangle:
					// adjust the spawnGO
					spawnGO.transform.localScale = new Vector3(itemSpawnZone.localScale.x, 0, itemSpawnZone.localScale.z);
					returnPos = GeoHelper.PointInBox(spawnGO.transform);
					break;
					case SpawnZoneType.Sphere:
					spawnGO.transform.localScale = itemSpawnZone.localScale;
					returnPos = GeoHelper.PointInSphere(spawnGO);
					break;
				}

				// check for collision
				if ((_collection.settings.separateItems == true && CheckCollisions(returnPos, radius) == false) || timeout < 0)
				{
					found = true;
					// nullify the return
					if (timeout < 0)
					{
						returnPos = noSpawnPosition;
					}
				}
				// collided, try again until the timeout runs out
				else if (_collection.settings.separateItems == true)
				{
					timeout--;
				}
				// won't separate, just accept the position
				else
				{
					found = true;
				}
				// still not found, continue
			} while (found == false);

			return returnPos;
		}
		bool CheckCollisions(Vector3 _position, float _radius)
		{
			for (int k = 0; k < separation.Count; k++)
			{
				// Compares squared lengths to avoid a square root. With radii 1 and 2 and points
				// 2.5 apart, 9 > 6.25, so they collide.
				if (Mathf.Pow(_radius + separation[k].radius, 2) > (_position - separation[k].position).sqrMagnitude)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Order of precedence: the item's forcePosition, then the collection's randomised range,
		/// then the collection's minPosition. Each result is an offset added to the position of the
		/// zone at spawnZoneIndex, in this object's local space, so the prefab's own localPosition
		/// is always replaced.
		/// </summary>
		public Vector3 MyGetSpawnPosition(ItemCollection _collection, SpawnItem _item)
		{
			// preset the pos
			Vector3 returnPos = _item.prefab.transform.localPosition;

			// evaluate for item specific
			if (_item.itemSettings.forcePosition == true)
			{
				// get a random position if there needs to be
				if (_item.itemSettings.randomisePosition == true)
				{
					returnPos = (MathHelper.GetRandomVector3(_item.itemSettings.minPosition, _item.itemSettings.maxPosition) + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localPosition);
				}
				else
				{
					returnPos = (_item.itemSettings.minPosition + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localPosition);
				}
			}
			else if (_collection.generalItemSettings.randomisePosition == true)
			{
				returnPos = (MathHelper.GetRandomVector3(_collection.generalItemSettings.minPosition, _collection.generalItemSettings.maxPosition) + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localPosition);
			}
			else
			{
				returnPos = (_collection.generalItemSettings.minPosition + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localPosition);
			}
			return returnPos;
		}
		/// <summary>
		/// Uses the same precedence as MyGetSpawnPosition, summing Euler angles with the zone's
		/// rotation instead of composing quaternions.
		/// </summary>
		public Vector3 GetSpawnRotation(ItemCollection _collection, SpawnItem _item)
		{
			// preset the Angles
			Vector3 returnRot = _item.prefab.transform.localRotation.eulerAngles;

			// evaluate for item specific
			if (_item.itemSettings.forceRotation == true)
			{
				// get a random rotation if there needs to be
				if (_item.itemSettings.randomiseRotation == true)
				{
					returnRot = (MathHelper.GetRandomVector3(_item.itemSettings.minRotation, _item.itemSettings.maxRotation) + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localRotation.eulerAngles);
				}
				else
				{
					returnRot = (_item.itemSettings.minRotation + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localRotation.eulerAngles);
				}
			}
			else if (_collection.generalItemSettings.randomiseRotation == true)
			{
				returnRot = (MathHelper.GetRandomVector3(_collection.generalItemSettings.minRotation, _collection.generalItemSettings.maxRotation) + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localRotation.eulerAngles);
			}
			else
			{
				returnRot = (_collection.generalItemSettings.minRotation + _collection.spawnZones[_item.itemSettings.spawnZoneIndex].localRotation.eulerAngles);
			}
			return returnRot;
		}

		/// <summary>
		/// Sets up new object.
		/// </summary>
		public void SetUpNewObject(GameObject _newObject, ItemCollection _collection, SpawnItem _item)
		{
			// preset my values
			Vector3 returnScale = _item.prefab.transform.localScale;
			// noSpawnPosition spawns nothing: GetSpawnPosition, which picks the zone
			// MyGetSpawnPosition reads, found no zone or no point clear of earlier spawns.
			Vector3 returnPos = float.IsNaN(GetSpawnPosition(_collection, _item).x) ? noSpawnPosition : MyGetSpawnPosition(_collection, _item);
			// quit before anything if this number is invalid
			if (float.IsNaN(returnPos.x)) { return; }

			// evaluate for item specific
			if (_item.itemSettings.forceScale == true)
			{
				// get a random scale if there needs to be
				if (_item.itemSettings.randomiseScale == true)
				{
					// Scale follows the same precedence as position, with no zone contribution.
					returnScale = (MathHelper.GetRandomVector3(_item.itemSettings.minScale, _item.itemSettings.maxScale));
				}
				else
				{
					returnScale = (_item.itemSettings.minScale);
				}
			}
			else if (_collection.generalItemSettings.randomiseScale == true)
			{
				returnScale = (MathHelper.GetRandomVector3(_collection.generalItemSettings.minScale, _collection.generalItemSettings.maxScale));
			}
			else
			{
				returnScale = (_collection.generalItemSettings.minScale);
			}

			// evaluate now about parenting
			bool shouldParent = false;
			if (_item.itemSettings.forceParent == true)
			{
				shouldParent = _item.itemSettings.childToThis;
			}
			else
			{
				shouldParent = _collection.generalItemSettings.childToThis;
			}

			// In edit mode parenting is forced, so everything ends up under the temporary parent
			// that the next SpawnItems call destroys.
			if (Application.isPlaying == false)
			{
				shouldParent = true;
			}

			// TransformPoint turns the local position into world space, including this object's
			// scale; the rotation is turned by this object's rotation.
			Vector3 spawnRot = GetSpawnRotation(_collection, _item);
			// actually instantiate it
			newObject = Instantiate(_newObject, transform.TransformPoint(returnPos), transform.rotation * Quaternion.Euler(spawnRot));

			// finally set the name of it (by removing the 'clone' from the end and adding the name of the collection)
			string oldName = newObject.name.Substring(0, newObject.name.Length - 7);
			// The previous line removes the last 7 characters, the length of the "(Clone)" suffix
			// Unity adds, so "Crate(Clone)" becomes "Crate" and then "Crate_" plus this object's
			// name.
			newObject.name = oldName + "_" + gameObject.name;

			// mark the room as having a lever unless this is an empty object
			if (newObject.name.Contains("Empty") == false && newObject.tag == "Lever")
			{
				// Needs a Room component on this GameObject; a spawned object tagged Lever whose
				// name lacks "Empty" sets HasLever.
				GetComponent<Room>().HasLever = true;
			}


			// if @ bound, parent this to this gO
			if (shouldParent)
			{
				if (Application.isPlaying == true)
				{
					newObject.transform.parent = transform;
				}
				else
				{
					newObject.transform.parent = obj.transform;
				}
			}
			// else make the parent null
			else
			{
				newObject.transform.parent = null;
			}
			// add this new object to the separation list

			// store the fresh value
			float radius = _collection.generalItemSettings.separationRadius;
			// item overrides this setting
			if (_item.itemSettings.forceSeparation == true)
			{
				radius = _item.itemSettings.separationRadius;
			}

			// Records the local spawn position and radius that CheckCollisions tests later samples
			// against.
			separation.Add(new ItemSpawnRadius(returnPos, radius));
			Vector3 size = Vector3.zero;
			// see if there is a boxcollider, if there is, get its size
			if (newObject.GetComponentInChildren<BoxCollider>() == true)
			{
				size = newObject.GetComponentInChildren<BoxCollider>().size;
				size = new Vector3(size.x * returnScale.x, size.y * returnScale.y, size.z * returnScale.z);
			}

			// checker to see if anything has been changed...
			if (newObject.transform.localScale != returnScale)
			{
				// returnScale is applied whenever it differs from the new object's scale.
				newObject.transform.localScale = returnScale;
			}

			// if this is a lever, set the lever object
			if (newObject.tag == "Lever")
			{
				leverObject = newObject;
			}
		}


		/// <summary>
		/// 	<para>Debug stuff.</para>
		/// 	<para>Draws relevant gizmos of the spawn envelope's position and size.</para>
		/// </summary>
		void OnDrawGizmosSelected()
		{
			// set the matrix to the gameObject's
			Gizmos.matrix = transform.localToWorldMatrix;

			// safety check
			if (itemCollections != null)
			{
				// for drawing collections
				for (int k = 0; k < itemCollections.Count; k++)
				{
					if (itemCollections[k].showSpawnZones == true)
					{
						for (int j = 0; j < itemCollections[k].spawnZones.Count; j++)
						{
							ItemSpawnZone itemSpawnZone = itemCollections[k].spawnZones[j];

							// Translucent purple for the separation spheres.
							Gizmos.color = new Color(0.5f, 0, 0.5f, 0.25f);

							// Y scale 0 flattens the separation spheres into discs at the zone's
							// centre.
							Gizmos.matrix = transform.localToWorldMatrix * Matrix4x4.TRS(itemSpawnZone.localPosition, Quaternion.identity, new Vector3(1, 0, 1));

							// draw separation spheres
							if (itemCollections[k].settings.showSeparateItemRadius == true)
							{
								if (itemCollections[k].items.Count > 0)
								{
									// Draws one sphere per item, all at the same centre, so they
									// overlap.
									for (int x = 0; x < itemCollections[k].items.Count; x++)
									{
										if (itemCollections[k].items[x].itemSettings.forceSeparation == false)
										{
											Gizmos.DrawSphere(Vector3.zero, itemCollections[k].generalItemSettings.separationRadius);
										}
										else
										{
											Gizmos.DrawSphere(Vector3.zero, itemCollections[k].items[x].itemSettings.separationRadius);
										}
									}
								}
								// just draw a general one
								else
								{
									Gizmos.DrawSphere(Vector3.zero, itemCollections[k].generalItemSettings.separationRadius);
								}
							}

							// set the collider's gizmo color
							if (itemSpawnZone.gizmoColor.a > 0.75f)
							{
								// Caps gizmo alpha at 0.75 so zones stay see-through.
								Gizmos.color = new Color(itemSpawnZone.gizmoColor.r, itemSpawnZone.gizmoColor.g, itemSpawnZone.gizmoColor.b, 0.75f);
							}
							else
							{
								Gizmos.color = itemSpawnZone.gizmoColor;
							}

							// Each matrix uses this object's world position for the zone and adds
							// Euler angles, but scales only by the zone's own scale. Rectangle and
							// Circle flatten Y, and Point uses a fixed 0.1 scale.
							switch (itemSpawnZone.zoneType)
							{
								case SpawnZoneType.Box:
								// create the Gizmo matrix, which leaves the scale alone
								Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(itemSpawnZone.localPosition), Quaternion.Euler(itemSpawnZone.localRotation.eulerAngles + transform.rotation.eulerAngles), itemSpawnZone.localScale);
								// finally draw the cube
								Gizmos.DrawCube(Vector3.zero, Vector3.one);
								break;
								case SpawnZoneType.Rectangle:
								Vector3 recVec = new Vector3(itemSpawnZone.localScale.x, 0, itemSpawnZone.localScale.z);
								// create the Gizmo matrix, which leaves the scale alone
								Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(itemSpawnZone.localPosition), Quaternion.Euler(itemSpawnZone.localRotation.eulerAngles + transform.rotation.eulerAngles), recVec);
								// finally draw the cube
								Gizmos.DrawCube(Vector3.zero, Vector3.one);
								break;
								case SpawnZoneType.Circle:
								Vector3 cirVec = new Vector3(itemSpawnZone.localScale.x, 0, itemSpawnZone.localScale.z);
								// create the Gizmo matrix, which leaves the scale alone
								Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(itemSpawnZone.localPosition), Quaternion.Euler(itemSpawnZone.localRotation.eulerAngles + transform.rotation.eulerAngles), cirVec);
								// finally draw the sphere
								Gizmos.DrawSphere(Vector3.zero, 1);
								break;
								case SpawnZoneType.Sphere:
								// create the Gizmo matrix, which leaves the scale alone
								Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(itemSpawnZone.localPosition), Quaternion.Euler(itemSpawnZone.localRotation.eulerAngles + transform.rotation.eulerAngles), itemSpawnZone.localScale);
								// finally draw the sphere
								Gizmos.DrawSphere(Vector3.zero, 1);
								break;
								case SpawnZoneType.Point:
								// create the Gizmo matrix, which leaves the scale alone
								Vector3 noScale = new Vector3(0.1f, 0.1f, 0.1f);
								Gizmos.matrix = Matrix4x4.TRS(transform.TransformPoint(itemSpawnZone.localPosition), Quaternion.Euler(itemSpawnZone.localRotation.eulerAngles + transform.rotation.eulerAngles), noScale);
								// finally draw the sphere
								Gizmos.DrawSphere(Vector3.zero, 1);
								break;
							}
						}
					}
				}
			}
		}

		// allow other objects to get the spawned prefabs & lever
		/// <summary>
		/// Gets the spawned object.
		/// </summary>
		/// <value>The get spawned object.</value>
		public GameObject GetSpawnedObject { get { return newObject; } }
		/// <summary>
		/// Both getters read static fields, so they reflect the last object, and the last lever,
		/// spawned by any instance.
		/// </summary>
		public GameObject GetLeverObject { get { return leverObject; } }
	}
}
