/*
 * Serializable data that describes how a collection of prefabs is spread over box-shaped spawn
 * zones. It holds shared defaults for position, rotation and scale ranges, per-collection counts
 * and priority, per-item overrides, and the zones themselves. Two pieces of logic live here:
 * building a zone's box from its local position and scale, and estimating a prefab's bounding box
 * from its meshes. Unity stores the public fields of the [Serializable] classes and shows
 * them in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Items
{
    [Serializable]
    public sealed class DefaultItemSettings
    {
        public bool randomisePosition;
        public Vector3 minPosition = Vector3.zero;
        public Vector3 maxPosition = Vector3.zero;

        public bool randomiseRotation;
        public Vector3 minRotation = Vector3.zero;
        public Vector3 maxRotation = Vector3.zero;

        public bool randomiseScale;
        /// <summary>
        /// Scale bounds default to Vector3.one, while position and rotation bounds default to zero,
        /// which is the neutral value for each.
        /// </summary>
        public Vector3 minScale = Vector3.one;
        public Vector3 maxScale = Vector3.one;

        public float separationRadius = 1;

        public bool childToThis = true;
    }

    [Serializable]
    public sealed class ItemCollection
    {
        public List<ItemSpawnZone> spawnZones;
        public ItemCollectionSettings settings;
        public DefaultItemSettings generalItemSettings;

        public List<SpawnItem> items;

        public bool showSpawnZones;

        public ItemCollection()
        {
            // Every collection gets its own settings object and its own empty item and zone lists.
            // generalItemSettings is not assigned here.
            settings = new ItemCollectionSettings();
            items = new List<SpawnItem>();
            spawnZones = new List<ItemSpawnZone>();
            showSpawnZones = false;
        }
    }

    [Serializable]
    public sealed class ItemCollectionSettings
    {
        public bool randomPriority;

        public string name = "DefaultName";

        public int minCount = 1;

        public int maxCount = 1;

        public bool equalSpawnChance = true;

        public bool equalSpawnZoneChance = true;

        public bool showSeparateItemRadius = true;

        public bool separateItems = true;

        public int itemTimeout = 10;

        public int priority = 1;
        public int minPriority = 1;
        public int maxPriority = 1;

        public ItemCollectionSettings()
        {
        }
    }

    /// <summary>
    /// Holds a point and a radius. Unlike the other classes here it is not marked [Serializable],
    /// so Unity does not store it in serialized fields.
    /// </summary>
    public sealed class ItemSpawnRadius
    {
        public Vector3 position = Vector3.zero;
        public float radius;

        public ItemSpawnRadius(Vector3 _position, float _radius)
        {
            position = _position;
            radius = _radius;
        }
    }

    [Serializable]
    public sealed class ItemSpawnZone
    {
        public SpawnZoneType zoneType;
        public float chance;

        public bool showHandle;

        public Bounds zoneBounds;
        public bool showZoneData;
        public Color gizmoColor = Color.cyan;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public void DetermineZoneBounds()
        {
            // The box is centred on localPosition and uses localScale as its full size.
            // localRotation is not used, so the box stays axis-aligned.
            zoneBounds = new Bounds(localPosition, localScale);
        }
    }

    [Serializable]
    public sealed class SpawnItem
    {
        public GameObject prefab;
        public SpawnItemSettings itemSettings;

        [SerializeField]
        public Bounds prefabBounds;

        public SpawnItem()
        {
            itemSettings = new SpawnItemSettings();
        }

        public void DeterminePrefabBounds()
        {
            Vector3 _prefabCenter = Vector3.zero;
            int _meshCount = 0;

            List<Bounds> _bounds = new List<Bounds>();

            // Every MeshRenderer of the prefab is counted: the root's own, its children's and
            // deeper descendants'.
            foreach (MeshRenderer _renderer in prefab.GetComponentsInChildren<MeshRenderer>(true))
            {
                _bounds.Add(_renderer.bounds);
                // Renderer bounds are world-space boxes, and the centre of the result is the
                // plain average of the renderers' centres.
                _prefabCenter += _bounds[_bounds.Count - 1].center;
                _meshCount++;
            }
            _prefabCenter /= _meshCount;

            // The size is the largest extent on each axis taken separately, not a box that
            // encloses every child. Child sizes (1,2,1) and (3,1,1) give (3,2,1).
            Vector3 _solvedBounds = SolveBoundarySize(_bounds);

            prefabBounds = new Bounds(_prefabCenter, _solvedBounds);
        }

        private Vector3 SolveBoundarySize(List<Bounds> _bounds)
        {
            Vector3 _output = Vector3.zero;
            float _xBorder = 0;
            float _yBorder = 0;
            float _zBorder = 0;

            for (int i = 0; i < _bounds.Count; i++)
            {
                if (_bounds[i].size.x > _xBorder)
                {
                    _xBorder = _bounds[i].size.x;
                }
                if (_bounds[i].size.y > _yBorder)
                {
                    _yBorder = _bounds[i].size.y;
                }
                if (_bounds[i].size.z > _zBorder)
                {
                    _zBorder = _bounds[i].size.z;
                }
            }

            _output = new Vector3(_xBorder, _yBorder, _zBorder);
            return _output;
        }
    }

    [Serializable]
    public sealed class SpawnItemSettings
    {
        public bool forceMinSpawnCount;

        public int minSpawnCount;

        public bool forceMaxSpawnCount;

        public int maxSpawnCount;

        public int spawnCount;

        public bool forcePosition;
        public bool randomisePosition;
        public Vector3 minPosition = Vector3.zero;
        public Vector3 maxPosition = Vector3.zero;

        public bool forceRotation;
        public bool randomiseRotation;
        public Vector3 minRotation = Vector3.zero;
        public Vector3 maxRotation = Vector3.zero;

        public bool forceScale;
        public bool randomiseScale;
        public Vector3 minScale = Vector3.one;
        public Vector3 maxScale = Vector3.one;

        public bool forceSeparation;
        public float separationRadius = 1;
        public float separationTimeout = 10;

        public bool forceRadius;

        public bool forceParent;
        public bool childToThis = true;

        public float chance;

        public int spawnZoneIndex;
    }
}
