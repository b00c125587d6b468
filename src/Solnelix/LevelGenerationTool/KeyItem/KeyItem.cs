/*
 * Places required key items into placeholder slots once level generation completes. KeyItemSystem
 * copies each template item, gives the copy a random target count, and credits items already in
 * the scene. It then fills counts in two passes, first up to each item's minimum and then up to
 * its random target, working through priorities 0, 1 and 2. For each spawn it picks a preferred
 * region by weighted chance, then asks the remaining placeholders for scores. Region counts and
 * caps live in two nested dictionaries keyed by region and item name, which the system and
 * placeholders share.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.LevelGenerationTool.Helper;

namespace Solnelix.LevelGenerationTool.KeyItem
{
	public class KeyItem : MonoBehaviour 
	{		
		public enum KeyItemCategory 
		{
			Small,
			Medium,
			Large,
			Any
		}

		public enum KeyItemType
		{
			None
		}

		[System.Serializable]
		public struct ItemRegionSpawnInfo
		{
			public PrimaryRegionType regionName;
			public int maxSpawnCount;
		}

		//This must be filled in if any item is supposed to be able to spawn.
		[SerializeField]
		public List<ItemRegionSpawnInfo> keyItemRegionSpawnInfo = new List<ItemRegionSpawnInfo>();


		public int priority = 2;

		public int minCount;
		public int maxCount;

		public KeyItemCategory category = KeyItemCategory.Medium;
		public KeyItemType type;

		int randomCount;
		int totalSpawned;

		public int RandomCount { get { return randomCount; } }
		public int TotalSpawned { get { return totalSpawned; } }

		public void RandomizeCount()
		{
			// Integer Random.Range excludes its upper bound, so the +1 makes maxCount reachable:
			// min 1 and max 3 give 1, 2 or 3. When minCount ≤ maxCount, the result is never below
			// minCount.
			randomCount = Random.Range(minCount, maxCount + 1);
		}

		public bool FinishedSpawning
		{
			get
			{
				return totalSpawned >= randomCount;
			}
		}

		public bool IsUnderMin()
		{
			return totalSpawned < minCount;
		}

		public void IncrementCount()
		{
			totalSpawned++;
		}

		public void SetToMax()
		{
			// Because randomCount is at least minCount, this also makes IsUnderMin false, so both
			// spawn passes stop retrying an item that has nowhere to go.
			totalSpawned = randomCount;
		}
	}

	public class KeyItemPlaceholder : MonoBehaviour
	{
		public KeyItem.KeyItemCategory category;

		/// <summary>
		/// Each item already in the placeholder's room lowers the score by 0.1, capped at 1. That
		/// is never more than one bonus step, so it only reorders placeholders whose other bonuses
		/// match.
		/// </summary>
		static float itemPenalty = 0.1f;

		[HideInInspector]
		public PrimaryRegionType primaryRegion;
		[HideInInspector]
		public Room room;

		void Start()
		{
			room = transform.GetParentOfType<Room>();

			if (room != null)
			{
				primaryRegion = room.PrimaryRegion;
			}
		}

		/// <summary>
		/// Returns -1 for a placeholder that must not be used. Otherwise the score is at least 699:
		/// a random 0–1 tie-breaker, 700–1000 for size fit, +25 when the region is under its cap,
		/// and +25 for the preferred region, minus the room penalty. For example, a Medium item in
		/// a Large slot with roll 0.4, region under cap, three items in the room and the preferred
		/// region scores 0.4 + 1000 + 25 − 0.3 + 25 = 1050.1.
		/// </summary>
		public float CalculateSuitability(PrimaryRegionType _idealRegion, KeyItem _item, Dictionary<PrimaryRegionType, Dictionary<string, int>> _regionItemCounts, Dictionary<PrimaryRegionType, Dictionary<string, int>> _maxRegionItems)
		{
			if (!room.allowKeyItemSpawning)
			{
				return -1;
			}

			float _suitability = Random.Range(0f, 1f);

			bool _endSet = false;

			// An item fits a slot of its own size or a larger one. A bigger item in a smaller slot
			// leaves _endSet false and the slot is rejected. Any items in Any slots take the else
			// branch and score 700.
			if(_item.category == category && _item.category != KeyItem.KeyItemCategory.Any)
			{
				_suitability += 1000;
				_endSet = true;
			}
			else
			{
				switch (_item.category)
				{
					case KeyItem.KeyItemCategory.Any:
						switch (category)
						{
							case KeyItem.KeyItemCategory.Small:
								_suitability += 1000;
								_endSet = true;
								break;
							case KeyItem.KeyItemCategory.Medium:
								_suitability += 900;
								_endSet = true;
								break;
							case KeyItem.KeyItemCategory.Large:
								_suitability += 800;
								_endSet = true;
								break;
							case KeyItem.KeyItemCategory.Any:
								_suitability += 700;
								_endSet = true;
								break;
							default:
								break;
						}
						break;
					case KeyItem.KeyItemCategory.Small:
						switch (category)
						{
							case KeyItem.KeyItemCategory.Medium:
								_suitability += 900;
								_endSet = true;
								break;
							case KeyItem.KeyItemCategory.Large:
								_suitability += 800;
								_endSet = true;
								break;
							case KeyItem.KeyItemCategory.Any:
								_suitability += 700;
								_endSet = true;
								break;
							default:
								break;
						}
						break;
					case KeyItem.KeyItemCategory.Medium:
						switch (category)
						{
							case KeyItem.KeyItemCategory.Large:
								_suitability += 1000;
								_endSet = true;
								break;
							case KeyItem.KeyItemCategory.Any:
								_suitability += 950;
								_endSet = true;
								break;
							default:
								break;
						}
						break;
					case KeyItem.KeyItemCategory.Large:
						switch (category)
						{
							case KeyItem.KeyItemCategory.Any:
								_suitability += 1000;
								_endSet = true;
								break;
							default:
								break;
						}
						break;
					default:
						break;
				}
			}

			if(!_endSet)
			{
				return -1;
			}

			if (IsValidRegion(_item, _regionItemCounts, _maxRegionItems))
			{
				_suitability += 25;
			}

			_suitability -= Mathf.Clamp(room.itemsSpawned * itemPenalty, 0, 1);

			if (_idealRegion == primaryRegion)
			{
				_suitability += 25;
			}

			return _suitability;
		}

		bool IsValidRegion(KeyItem _item, Dictionary<PrimaryRegionType, Dictionary<string, int>> _counts, Dictionary<PrimaryRegionType, Dictionary<string, int>> _maxes)
		{
			// Expects both dictionaries to hold this item under this region. SetUpLists adds these
			// entries for every region, with cap 0 where the item's keyItemRegionSpawnInfo does
			// not list it.
			if (_counts[primaryRegion][_item.name] < _maxes[primaryRegion][_item.name])
			{
				return true;
			}

			return false;
		}
	}

	public sealed class KeyItemSystem : LevelGenerationPP
	{
		public List<KeyItem> keyItems;
		KeyItem[] actualItems;

		/// <summary>
		/// Every usable placeholder scores at least 699. At the default of 125, ChooseSpawnPosition
		/// therefore takes the first usable placeholder in the shuffled list.
		/// </summary>
		public float acceptableSuitiblity = 125;

		List<KeyItemPlaceholder> validPlaceholders = new List<KeyItemPlaceholder>();

		Dictionary<PrimaryRegionType, Dictionary<string, int>> itemCounts = new Dictionary<PrimaryRegionType, Dictionary<string, int>>();
		Dictionary<PrimaryRegionType, Dictionary<string, int>> maxes = new Dictionary<PrimaryRegionType, Dictionary<string, int>>();

		public bool debug;
		PrimaryRegionType[] regions;

		public override System.Collections.IEnumerator OnGenerationComplete()
		{
			regions = (PrimaryRegionType[])System.Enum.GetValues(typeof(PrimaryRegionType));

			AddItems();

			// Destroy takes effect at the end of the frame. Waiting one frame means the removed
			// copies and placeholder components are gone before the broadcast's receivers run.
			yield return null;

			LevelGeneration.Instance.levelGenObj.BroadcastMessage("OnKeyItemSystemFinish", SendMessageOptions.DontRequireReceiver);
		}

		void AddItems()
		{

			SetUpLists();

			KeyItemPlaceholder[] _placeholders = FindObjectsOfType(typeof(KeyItemPlaceholder)) as KeyItemPlaceholder[];
			// These are found before any copies are instantiated below, so the temporary copies
			// are not counted as items already placed.
			KeyItem[] _existingItems = FindObjectsOfType(typeof(KeyItem)) as KeyItem[];

			if (_placeholders.Length == 0)
			{
				Debug.Log("Found no Key Item placeholders.");
			}

			for (int i = 0; i < _placeholders.Length; i++)
			{
				if (_placeholders[i].transform.parent != null)
				{
					validPlaceholders.Add(_placeholders[i]);
				}
			}

			//shuffle
			for (int i = 0; i < validPlaceholders.Count; i++)
			{
				KeyItemPlaceholder temp = validPlaceholders[i];
				int randomIndex = Random.Range(0, validPlaceholders.Count);

				validPlaceholders[i] = validPlaceholders[randomIndex];
				validPlaceholders[randomIndex] = temp;
			}

			bool _finished = false;

			// Make some room for the objectives.
			actualItems = new KeyItem[keyItems.Count];

			// Randomize the item counts and parse whether there are already items in the scene.
			// This _must_ be done before the main item loop because it is possible that not all
			// items would have been spawned due to item max caps and placeholders being at their
			// spawn limit. This is a failsafe and makes sure that min item counts are always
			// respected.
			for (int i = 0; i < keyItems.Count; i++)
			{
				if (keyItems[i] == null)
				{
					continue;
				}

				// Counts are kept on scene copies, so the templates in keyItems stay unchanged.
				// Each copy is renamed to its template's name because the dictionary keys and the
				// existing-item match use that name, and Unity adds a suffix to instantiated
				// names.
				actualItems[i] = Instantiate(keyItems[i].gameObject).GetComponent<KeyItem>();
				actualItems[i].name = keyItems[i].name;
				actualItems[i].RandomizeCount();
			}

			foreach (KeyItem existingItem in _existingItems)
			{
				foreach (KeyItem actualItem in actualItems)
				{
					// Spawned items carry their template's name, so a name that contains it counts
					// toward that template. The break credits each existing item to the first
					// matching template only; an empty template slot has no copy.
					if (actualItem != null && existingItem.name.Contains(actualItem.name))
					{
						actualItem.IncrementCount();

						Room _room = existingItem.GetComponentInParent<Room>();
						if (_room != null)
						{
							itemCounts[_room.PrimaryRegion][actualItem.name]++;
						}
						break;
					}
				}
			}

			// Main spawn loop. First we prioritize spawning the item mins.
			int _currentPriority = 0;
			int _maxPriority = 2;

			// This could potentially be gamebreaking if we accidentally
			// set a key item's priority above the max priority.
			while (!_finished)
			{
				_finished = true;

				foreach (KeyItem actualItem in actualItems)
				{
					if (actualItem == null)
					{
						continue;
					}

					// Each pass spawns one of every qualifying item at the current priority. The
					// same priority repeats until nothing at it qualifies, then moves up until it
					// passes _maxPriority. Every SpawnKeyItem call either raises TotalSpawned or
					// calls SetToMax, so the passes end.
					if (actualItem.priority == _currentPriority && actualItem.IsUnderMin())
					{
						SpawnKeyItem(validPlaceholders, actualItem);
						_finished = false;
					}
				}

				if (_finished)
				{
					_currentPriority++;

					if (_currentPriority <= _maxPriority)
					{
						_finished = false;
					}
				}
			}

			Debug.Log("_____FINISHED MINS_______");

			// Now spawn inbetween counts.
			_currentPriority = 0;
			_finished = false;
			while (!_finished)
			{
				_finished = true;
				foreach (KeyItem actualItem in actualItems)
				{
					if (actualItem == null)
					{
						continue;
					}

					if (actualItem.priority == _currentPriority && actualItem.TotalSpawned < actualItem.RandomCount)
					{
						SpawnKeyItem(validPlaceholders, actualItem);
						_finished = false;
					}
				}

				if (_finished)
				{
					_currentPriority++;

					if (_currentPriority <= _maxPriority)
					{
						_finished = false;
					}
				}
			}

			for (int i = 0; i < actualItems.Length; i++)
			{
				if (actualItems[i] == null)
				{
					continue;
				}

				Destroy(actualItems[i].gameObject);
			}
		}

		void SpawnKeyItem(List<KeyItemPlaceholder> _spawnLocations, KeyItem _item)
		{
			KeyItemPlaceholder _spawnPosition = null;
			_spawnPosition = ChooseSpawnPosition(_spawnLocations, _item);

			if (_spawnPosition != null)
			{
				GameObject _newItem = GameObject.Instantiate(_item.gameObject);
				// The new item is parented under the placeholder while ResetTransform runs, then
				// moved up to the placeholder's parent.
				_newItem.transform.parent = _spawnPosition.transform;
				_newItem.ResetTransform();
				_newItem.transform.parent = _spawnPosition.transform.parent;

				_spawnPosition.room.itemsSpawned++;

				_newItem.name = _item.name + " Key Item: (" + _item.TotalSpawned + ")";

				itemCounts[_spawnPosition.primaryRegion][_item.name]++;

				// Each placeholder is used once: it leaves the list and its component is
				// destroyed, while its GameObject remains.
				_spawnLocations.Remove(_spawnPosition);

				Destroy(_spawnPosition);

				_item.IncrementCount();
			}
			else
			{
				Debug.Log("NO SPAWN LOCATION FOR '" + _item.name + "'");
				Debug.Log("On ship? " + (_item.TotalSpawned > 0));
				Debug.Log("Hit min? " + _item.IsUnderMin());
				Debug.Log("Priority " + _item.priority);

				if (_item.priority == 0 && _item.IsUnderMin())
				{
					Debug.Log("______THIS IS A BAD ONE________");
				}

				_item.SetToMax();
			}
		}

		KeyItemPlaceholder ChooseSpawnPosition(List<KeyItemPlaceholder> _spawnPositions, KeyItem _item)
		{
			KeyItemPlaceholder _bestPosition = null;
			float _bestScore = float.MinValue;

			List<float> _chances = new List<float>();

			for (int i = 0; i < regions.Length; i++)
			{
				_chances.Add(CalculateRegionChance(_item, regions[i]));
			}

			MathHelper.AdjustChances(_chances);

			// The chosen region only adds a +25 preference in CalculateSuitability. It does not
			// limit which placeholders may win.
			PrimaryRegionType _selectedRegion = regions[MathHelper.RandomSelection(_chances)];

			int _potentialCount = 0;

			for (int i = 0; i < _spawnPositions.Count; i++)
			{
				float _positionScore = _spawnPositions[i].CalculateSuitability(_selectedRegion, _item, itemCounts, maxes);
				if (_positionScore > 0)
				{
					_potentialCount++;
				}
				if (_positionScore > _bestScore && _positionScore > 0)
				{
					_bestPosition = _spawnPositions[i];
					_bestScore = _positionScore;
				}

				if (_positionScore > acceptableSuitiblity)
				{
					break;
				}
			}

			return _bestPosition;
		}

		public List<KeyItemPlaceholder> ValidPlaceholders { get { return validPlaceholders; } }

		void SetUpLists()
		{
			for (int i = 0; i < regions.Length; i++)
			{
				// Every enum region gets a count dictionary and a cap dictionary. An item is
				// entered, with count 0, in every region: with the cap listed in its
				// keyItemRegionSpawnInfo, or cap 0 where it is not listed. If a region is listed
				// twice, it keeps its first cap.
				itemCounts.Add(regions[i], new Dictionary<string, int>());
				maxes.Add(regions[i], new Dictionary<string, int>());
			}

			for (int i = 0; i < keyItems.Count; i++)
			{
				if (keyItems[i] != null && regions.Length > 0)
				{
					KeyItem.ItemRegionSpawnInfo keyItemRegionSpawnInfo;
					PrimaryRegionType regionName;
					int maxSpawnCount;
					string itemName;

					for (int j = 0; j < keyItems[i].keyItemRegionSpawnInfo.Count; j++)
					{
						keyItemRegionSpawnInfo = keyItems[i].keyItemRegionSpawnInfo[j];
						regionName = keyItemRegionSpawnInfo.regionName;
						maxSpawnCount = keyItemRegionSpawnInfo.maxSpawnCount;
						itemName = keyItems[i].name;

						if (!maxes[regionName].ContainsKey(itemName))
						{
							maxes[regionName].Add(itemName, maxSpawnCount);
							itemCounts[regionName].Add(itemName, 0);
						}
					}

					for (int j = 0; j < regions.Length; j++)
					{
						if (!maxes[regions[j]].ContainsKey(keyItems[i].name))
						{
							maxes[regions[j]].Add(keyItems[i].name, 0);
							itemCounts[regions[j]].Add(keyItems[i].name, 0);
						}
					}
				}
			}
		}

		float CalculateRegionChance(KeyItem _item, PrimaryRegionType _region)
		{
			// A region at its cap for this item gets chance 0. Otherwise the item's own cap is
			// above zero, so _totalMax is positive, and the chance falls from 100 toward 50 as the
			// region fills. For example, 2 placed against a combined cap of 8 gives alpha 0.25 and
			// a chance of 87.5.
			if (itemCounts[_region][_item.name] < maxes[_region][_item.name])
			{
				int _totalCount = GetTotal(itemCounts[_region]);
				int _totalMax = GetTotal(maxes[_region]);

				float _alpha = (float)_totalCount / _totalMax;

				return Mathf.Lerp(100, 50, _alpha);
			}
			else return 0;
		}

		public static int GetTotal(Dictionary<string, int> _counts)
		{
			int _total = 0;

			foreach (KeyValuePair<string, int> _pair in _counts)
			{
				_total += _pair.Value;
			}

			return _total;
		}
	}
}
