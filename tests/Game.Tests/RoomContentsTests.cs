/*
 * Tests the level-generation tool's room contents. Scene checks share one generated level, built
 * on first use and cached in a static field until it is gone or unfinished. Those checks read
 * rooms under RoomParent by name prefix and compare positions within 0.01. The other tests build
 * loose, often inactive GameObjects, set fields by hand and call one component method directly, so
 * each behaviour is checked on its own: spawning, key items, separation, proxies, mesh combining
 * and helpers. Some tests change the shared level's rooms or node data, and one restores the field
 * it changes.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Generation;
using Solnelix.LevelGenerationTool.Helper;
using Solnelix.LevelGenerationTool.Items;
using Solnelix.LevelGenerationTool.KeyItem;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using UnityEngine;
using Xunit;
using Cat = Solnelix.LevelGenerationTool.KeyItem.KeyItem.KeyItemCategory;

namespace Game.Tests;

public class RoomContentsTests
{
    // One level of the game scene (seed 7) serves the scene checks; the other tests only add loose objects to it.
    static LevelGeneration level;
    /// <summary>
    /// Returns the cached level only while it still exists and has finished generating. Otherwise
    /// it generates seed 7 again and caches LevelGeneration.Instance.
    /// </summary>
    static LevelGeneration Level()
    {
        if (level != null && level.finishedGenerating) return level;
        PlayerTests.Level(7);
        return level = LevelGeneration.Instance;
    }

    /// <summary>
    /// Matches direct children of RoomParent named kind + " (", so Rooms("EndRoom") finds "EndRoom
    /// (0)" but not a child whose name merely begins with EndRoom.
    /// </summary>
    static List<Transform> Rooms(string kind) => Kids(GameObject.Find("RoomParent").transform, kind + " (");
    /// <summary>
    /// Enumerating a Transform yields only its immediate children, so deeper objects are never
    /// matched.
    /// </summary>
    static List<Transform> Kids(Transform t, string prefix) => t.Cast<Transform>().Where(c => c.name.StartsWith(prefix)).ToList();
    static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 0.01f, a + " != " + b);
    static GameObject Child(string name, GameObject parent) { var go = new GameObject(name); go.transform.parent = parent.transform; return go; }
    static GameObject Off(string name) { var go = new GameObject(name); go.SetActive(false); return go; }

    [Fact]
    public void SpawnPrefabs_FillRoomsFromTheirZones()
    {
        Level();
        foreach (Transform room in Rooms("GeneralRoom")) // on OnEnable, before the room was named
        {
            // Each general room must hold one to four boxes and at most one barrel.
            Assert.InRange(Kids(room, "Box_GeneralRoom(Clone)").Count, 1, 4);
            Assert.InRange(Kids(room, "Barrel_").Count, 0, 1);
            Assert.False(room.GetComponent<Room>().HasLever); // no lever among them
        }
        Transform start = Rooms("StartRoom").Single(); // on RoomInitialised, once placed
        Transform lever = start.Find("Lever_StartRoom (0)");
        Assert.Equal("Lever", lever.tag);
        // The start room's lever must sit at local (5, 1, 8) and mark the room as having a lever.
        Near(start.TransformPoint(new Vector3(5, 1, 8)), lever.position);
        Assert.Equal(2, Kids(start, "Crate_StartRoom (0)").Count);
        Assert.True(start.GetComponent<Room>().HasLever);
    }

    [Fact]
    public void KeyItemSystem_PlacesKeyItemsAtPlaceholdersOfOpenRooms()
    {
        Level();
        // Only items whose names carry " Key Item: (" are ones the system placed. The test expects
        // two or three keycards and exactly one generator among them.
        var placed = Object.FindObjectsOfType<KeyItem>().Where(k => k.name.Contains(" Key Item: (")).ToList();
        Assert.InRange(placed.Count(k => k.name.StartsWith("Keycard")), 2, 3);
        Assert.Single(placed, k => k.name.StartsWith("Generator"));
        foreach (KeyItem item in placed)
        {
            Room room = item.transform.parent.GetComponent<Room>();
            Assert.True(room.allowKeyItemSpawning);
            Near(room.transform.Find("KeySlot").position, item.transform.position);
            Assert.Null(room.transform.Find("KeySlot").GetComponent<KeyItemPlaceholder>());
        }
        Assert.NotNull(Rooms("EndRoom").Single().Find("KeySlot").GetComponent<KeyItemPlaceholder>());
    }

    [Fact]
    public void SeparateObjects_KeepOneLampWithinSixCells()
    {
        Level();
        var lamps = Object.FindObjectsOfType<SeparateObjects>().Where(s => s.name == "LampSpot").ToList();
        foreach (Transform t in Rooms("GeneralRoom")) // a lamp stays unless a kept one is within six cells
        {
            // Local point (10, 0.5, 10) gives the room's lamp cell. A lamp counts as near when it
            // is on the same floor, in another cell, and within a Manhattan distance of 6.
            Vector3 n = RegionManager.Instance.ConvertPointToRegionNode(t.TransformPoint(new Vector3(10, 0.5f, 10)));
            bool near = lamps.Any(l => l.RegionNode != n && l.RegionNode.y == n.y && Mathf.Abs(l.RegionNode.x - n.x) + Mathf.Abs(l.RegionNode.z - n.z) <= 6);
            // A room keeps its LampSpot exactly when no kept lamp is near. A kept spot must also
            // have spawned its Lamp(Clone).
            Assert.Equal(!near, t.Find("LampSpot") != null);
            Assert.True(near || t.Find("LampSpot/Lamp(Clone)") != null);
        }
        // Count(s => s) uses UnityEngine.Object's bool conversion, so destroyed entries in the
        // manager's first list are not counted.
        Assert.Equal(lamps.Count, SeparateObjectsManager.Instance.separatedObjects[0].wrappedList.Count(s => s));
        // A room model with a lamp is drawn again when the room sits within three cells of a kept lamp.
        Room room = Rooms("SpecialRoom")[0].GetComponent<Room>();
        Vector3 node = room.RegionNode;
        // Moving the room onto a kept lamp's cell puts it at distance 0 from it.
        room.RegionNode = lamps[0].RegionNode;
        room.SpawnRoomModel(1, room);
        // Restoring the node keeps the shared level unchanged for the other scene tests.
        room.RegionNode = node;
        Assert.Equal(0, room.CurrentRoomID);
        Assert.Equal("SpecialRoomModel", room.transform.GetChild(room.transform.childCount - 1).name);
    }

    [Fact]
    public void Proxies_SwapThemselvesForTheirPrefabs()
    {
        Level();
        foreach (Transform room in Rooms("SpecialRoom"))
        {
            Assert.Empty(Kids(room, "ConsoleProxy").Concat(Kids(room, "PlantProxy")));
            // After the swap, no proxy remains. The console must sit at local (5, 0.5, 5) and the
            // plant at (2, 0.5, 8).
            Near(room.TransformPoint(new Vector3(5, 0.5f, 5)), room.Find("Console (Switched)").position); // on RoomInitialised
            Near(room.TransformPoint(new Vector3(2, 0.5f, 8)), room.Find("Plant (Switched)").position);   // on OnEnable
        }
    }

    [Fact]
    public void NRRPrefabProxy_WhosePrefabCarriesAProxy_SpawnsOnlyItsPrefab()
    {
        GameObject plant = new GameObject("Potted");
        plant.AddComponent<NRRPrefabProxy>().Prefab = Engine.Asset(new GameObject("Pot"));
        var proxy = Off("PottedProxy").AddComponent<NRRPrefabProxy>();
        // The outer prefab carries its own proxy that points to "Pot", so this checks that a
        // copied proxy does not spawn a second level of prefab.
        proxy.Prefab = Engine.Asset(plant);
        // Activating only now lets OnEnable see the prefab already set.
        proxy.gameObject.SetActive(true);
        Assert.Equal("Potted (Switched)", proxy.Child.name);
        Assert.Null(proxy.Child.GetComponent<NRRPrefabProxy>());
        Assert.Null(GameObject.Find("Pot (Switched)")); // the copy's own proxy does not spawn
    }

    [Fact]
    public void AntiCulling_MarksTheFacesOfTheirCells()
    {
        LevelGeneration gen = Level();
        foreach (Transform t in Rooms("GeneralRoom"))
        {
            Room room = t.GetComponent<Room>();
            // The AntiCull marker's cell and the room's first no-culling node must each list a
            // NoCullingAppendage joined to this room. Node indices come from casting the float
            // coordinates to int.
            Vector3 marker = RegionManager.Instance.ConvertPointToRegionNode(t.Find("AntiCull").position);
            foreach (Vector3 n in new[] { marker, room.noCullingData[0].regionNode })
                Assert.Contains(gen.nodeData[(int)n.x][(int)n.y][(int)n.z].appendageData, a => a is NoCullingAppendage && a.joiningRoom == room);
        }
    }

    [Fact]
    public void ColliderCheck_PutsAFallenBodyBackAndSwitchesContinuousCollision()
    {
        Level();
        Rigidbody body = Rooms("StartRoom").Single().GetComponentsInChildren<Rigidbody>().First();
        // At rest the body uses discrete collision.
        Assert.Equal(CollisionDetectionMode.Discrete, body.collisionDetectionMode);
        Vector3 rest = body.position;
        // Dropping the body to y -60 puts it far below the level, which the check must catch.
        body.position = new Vector3(rest.x, -60, rest.z);
        Program.Run("frames 3");
        Assert.InRange(body.position.y, rest.y + 0.9f, rest.y + 1.01f); // its start, a metre above where it lay
        Program.Run("frames 15");
        // Continuous collision is expected 18 frames after the drop. After 50 more frames, the
        // mode must be discrete again and the body back where it lay.
        Assert.Equal(CollisionDetectionMode.ContinuousDynamic, body.collisionDetectionMode);
        Program.Run("frames 50");
        Assert.Equal(CollisionDetectionMode.Discrete, body.collisionDetectionMode);
        Near(rest, body.position);
    }

    // Three picks ahead of the least picked: no chance; four: every count resets. Unlisted names and lost objects go.
    [Theory]
    [InlineData("RoomA:3\nGone:7\n", "RoomA:3\nRoomB:1\n")]
    [InlineData("RoomA:4\n", null)]
    public void WeightedSelection_PicksByItsHistory(string history, string saved)
    {
        var picker = new GameObject("Picker").AddComponent<SelectStartRoom>();
        GameObject a = new GameObject("StartRoomA"), b = new GameObject("StartRoomB");
        picker.names = new List<string> { "RoomA", "RoomB" };
        picker.objects = new List<GameObject> { null, a, b };
        PlayerPrefs.SetString("RoomCounts", history);
        GameObject pick = picker.Select();
        // First case: RoomA has 3 and the unlisted RoomB has 0, so A is three ahead and B must be
        // picked. B becomes 1, and Gone is dropped, giving "RoomA:3\nRoomB:1\n". Second case: A at
        // 4 resets both counts, so the pick is free and only the pick reads 1.
        Assert.Equal(saved ?? (pick == a ? "RoomA:1\nRoomB:0\n" : "RoomA:0\nRoomB:1\n"), PlayerPrefs.GetString("RoomCounts"));
        Assert.True(saved == null || pick == b);
        Assert.Equal(new[] { a, b }, picker.objects);
        picker.ResetCounts();
        // ResetCounts must clear the stored history to an empty string.
        Assert.Equal("", PlayerPrefs.GetString("RoomCounts"));
    }

    [Fact]
    public void DynamicModel_CopiesTheModelOntoSameNamedChildren()
    {
        Mesh mesh = Mesh.Box(Vector3.one);
        GameObject model = new GameObject("Bot"), body = Child("Body", model);
        body.transform.localPosition = Vector3.up;
        body.AddComponent<MeshFilter>().sharedMesh = mesh;
        body.AddComponent<MeshRenderer>();
        var arm = Child("Arm", model).AddComponent<SkinnedMeshRenderer>();
        arm.sharedMesh = mesh;
        arm.rootBone = body.transform;
        // The model's Arm is skinned to Body and to a Tail that the scene copy lacks.
        arm.bones = new[] { body.transform, Child("Tail", model).transform };
        var scene = new GameObject("Bot").AddComponent<DynamicModel>();
        scene.model = model;
        Transform sBody = Child("Body", scene.gameObject).transform, sArm = Child("Arm", scene.gameObject).transform; // no Tail yet
        // GetHeirarchy maps child names to the scene object's own transforms.
        Assert.Same(sArm, scene.GetHeirarchy()["Arm"]);
        scene.Deploy();
        Assert.Same(mesh, sBody.GetComponent<MeshFilter>().sharedMesh);
        Assert.Same(sBody, sArm.GetComponent<SkinnedMeshRenderer>().rootBone);
        // The scene Arm's bones are remapped by name to scene transforms. Tail has no match there,
        // so only sBody remains.
        Assert.Equal(new[] { sBody }, sArm.GetComponent<SkinnedMeshRenderer>().bones);
        scene.ApplyTransformsFromModel();
        // ApplyTransformsFromModel must copy the model Body's local position of (0, 1, 0).
        Assert.Equal(Vector3.up, sBody.localPosition);
        GameObject sTail = Child("Tail", scene.gameObject); // a renderer the model's empty Tail lacks
        sTail.AddComponent<MeshRenderer>();
        scene.RemoveModels();
        Assert.Null(sBody.GetComponent<MeshRenderer>());
        Assert.Null(sArm.GetComponent<SkinnedMeshRenderer>());
        Assert.Null(sTail.GetComponent<MeshRenderer>());
    }

    [Fact]
    public void Generate1x1Segment_FillsAFreeCellAndLeavesATakenOne()
    {
        LevelGeneration gen = Level();
        var pieces = gen.corridorPrefabs.Select(r => r.gameObject).ToList();
        // The same one-region list is passed as both id lists.
        var ids = new List<int> { RegionManager.Instance.regions[3].regionID };
        int count = gen.RoomsInUse.Count, i = -1;
        Vector3 taken = Rooms("StartRoom").Single().GetComponent<Room>().RegionNode;
        // The start room's cell is already taken, so this call must add no room.
        Spawn1x1SegmentLG.Generate1x1Segment(gen.RoomsInUse, pieces, RoomStructure.Corridor, taken, gen.corridorParent, ids, ids, 99);
        Assert.Equal(count, gen.RoomsInUse.Count);
        Vector3 cell = Vector3.zero;
        while (gen.RoomsInUse.Count == count) // a cell whose shape has no piece stays empty
            if (gen.nodeData[++i / 10][0][i % 10].nodeRoom == null)
                Spawn1x1SegmentLG.Generate1x1Segment(gen.RoomsInUse, pieces, RoomStructure.Corridor, cell = new Vector3(i / 10, 0, i % 10), gen.corridorParent, ids, ids, 99);
        Room piece = gen.RoomsInUse.Last();
        Assert.EndsWith(" (99)", piece.name);
        Assert.Same(piece, gen.nodeData[i / 10][0][i % 10].nodeRoom);
        // For cell (2, 0, 3), the collider centre must be (125, 0.25, 135), which is cell * 10
        // plus (105, 0.25, 105).
        Near(cell * 10 + new Vector3(105, 0.25f, 105), piece.GetComponentInChildren<MeshCollider>().bounds.center); // turned onto its cell
    }

    class Counter : MonoBehaviour { public int hits; void Ping() { hits++; } }

    [Fact]
    public void GameObjectExtensions_FindPathsAndChildren()
    {
        var root = new GameObject("Rig");
        // Both hands are named "Hand" under different parents, to test name searches at any depth.
        GameObject arm = Child("Arm", root), hand = Child("Hand", arm), leg = Child("Leg", root), foot = Child("Hand", leg);
        Transform r = root.transform;
        leg.tag = "Limb";
        Assert.Equal("Arm/Hand", r.PathToTransform(hand.transform));
        Assert.Equal("", r.PathToTransform(r));
        Assert.True(hand.transform.HasParent(r) && !r.HasParent(arm.transform));
        // Exact-name search finds both Hand objects, while a partial name finds them only through
        // FindChildrenContains.
        Assert.Equal(new[] { hand, foot }, r.FindChildren("Hand"));
        Assert.Equal(new[] { hand, foot }, r.FindChildrenContains("Han"));
        Assert.Empty(r.FindChildren("Han"));
        Assert.Equal(new[] { leg.transform }, r.GetComponentsInChildrenWithTag<Transform>("Limb"));
        // Only the direct children arm and leg are returned, not the root or the deeper hands.
        Assert.Equal(new[] { arm.transform, leg.transform }, r.GetFirstChildrenOfType<Transform>());
        var list = new List<int> { 1, 2, 3 };
        list.Swap(0, 2);
        list.Swap(0, 5); // past the end: left alone
        Assert.Equal(new[] { 3, 2, 1 }, list);
        Counter top = root.AddComponent<Counter>(), low = hand.AddComponent<Counter>();
        // Sent from the hand, Ping must reach the hand's Counter and the root's Counter once each.
        // Arm has no Counter, and the private Ping is still called.
        low.SendMessageCustom("Ping");
        low.SendMessageCustom("Pong"); // no receiver
        Assert.Equal((1, 1), (low.hits, top.hits));
    }

    /// <summary>
    /// Builds an object with the given position and scale, a unit box mesh unless one is passed,
    /// and the given material.
    /// </summary>
    static MeshRenderer Part(Vector3 position, Vector3 scale, Material mat, Mesh mesh = null)
    {
        var go = new GameObject("Part");
        go.transform.position = position;
        go.transform.localScale = scale;
        go.AddComponent<MeshFilter>().sharedMesh = mesh ?? Mesh.Box(Vector3.one);
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = mat;
        return r;
    }

    [Fact]
    public void CombineMeshes_MergesPerMaterialInRunsUnderTheVertexLimit()
    {
        Material red = new Material(), blue = new Material();
        // A sits at x 2. B sits at z 3 with x scale -1, so it is mirrored.
        MeshRenderer a = Part(new Vector3(2, 0, 0), Vector3.one, red), b = Part(new Vector3(0, 0, 3), new Vector3(-1, 1, 1), blue);
        MeshRenderer bare = new GameObject("Bare").AddComponent<MeshRenderer>(); // no mesh: skipped
        var merged = new GameObject("Merged");
        Mesh m = GameObjectExtensions.CombineMeshes(new List<MeshRenderer> { a, b, bare }, merged);
        // Two 8-vertex boxes give 16 vertices, and the bare renderer adds nothing.
        Assert.Equal(16, m.vertexCount);
        Assert.Equal(new[] { red, blue }, merged.GetComponent<MeshRenderer>().sharedMaterials);
        Assert.Equal(new[] { 10, 8, 9 }, m.GetTriangles(1).Take(3)); // past A's 8 vertices, wound back as B is mirrored
        // X spans -0.5 to 2.5 (3) and z spans -0.5 to 3.5 (4), with height 1.
        Near(new Vector3(3, 1, 4), m.bounds.size);
        // Merged sources are deactivated, while the skipped bare one stays active.
        Assert.True(!a.gameObject.activeSelf && bare.gameObject.activeSelf);

        var parts = new[] { 30000, 30000, 10000 }.Select((n, i) =>
            Part(new Vector3(i, 0, 0), Vector3.one, red, new Mesh { name = "big", vertices = new Vector3[n], tangents = new Vector4[n] })).ToList();
        GameObjectExtensions.CombineBreakdown(parts, "Batch");
        MeshFilter batch = Object.FindObjectsOfType<MeshFilter>().Single(f => f.name == "Batch");
        // 30000 + 30000 = 60000 fits one batch. Adding 10000 would reach 70000.
        Assert.Equal(60000, batch.sharedMesh.vertexCount); // the third would pass 65535; alone, it is left as it is
        Assert.True(parts[2].gameObject.activeSelf);
    }

    // Meshes without normals, UVs or tangents take zeros for them, so each set keeps one entry per vertex.
    [Fact]
    public void CombineMeshes_KeepsEachSetWithItsVertices_WhenSomeSourcesLackIt()
    {
        Material red = new Material();
        Mesh Bare() => new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
        Mesh cube = Mesh.Box(Vector3.one);
        cube.uv = Enumerable.Repeat(Vector2.one, 8).ToArray();
        MeshRenderer box = Part(Vector3.zero, Vector3.one, red, cube);
        box.transform.rotation = Quaternion.Euler(0, 90, 0);
        var parts = new List<MeshRenderer> { Part(Vector3.zero, Vector3.one, red, Bare()), box, Part(Vector3.zero, Vector3.one, red, Bare()) };
        Mesh m = GameObjectExtensions.CombineMeshes(parts, new GameObject("Merged"));
        // The vertices are 3 (bare) + 8 (box) + 3 (bare) = 14. The box takes indices 3 to 10, and
        // the second bare mesh takes 11 to 13.
        Assert.Equal(new[] { 14, 14, 14, 14 }, new[] { m.normals.Length, m.uv.Length, m.tangents.Length, m.vertexCount });
        Near(Quaternion.Euler(0, 90, 0) * cube.normals[0], m.normals[3]);
        // Index 11 belongs to the second bare mesh, index 2 to the first, and index 3 to the box
        // with its uv of one.
        Assert.Equal((Vector3.zero, Vector2.zero, Vector2.one, Vector2.zero), (m.normals[11], m.uv[2], m.uv[3], m.uv[11]));
        Near(Vector3.zero, m.tangents[2]);
        Near(new Vector3(0, 0, -1), m.tangents[3]); // the box's tangent (1, 0, 0) turned with it
    }

    [Theory]
    [InlineData(2, 4, 140, 280)] // tall grid: the height fills the window less its margins
    [InlineData(4, 1, 480, 120)] // wide grid: the width does
    public void RenderTextureData_FitsTheGridInTheWindow(float x, float y, float width, float height)
    {
        var data = new RenderTextureData(Vector3.up, 10, 10) { renderTexture = new RenderTexture((int)width, (int)height, 0), yPosition = 5 };
        // For a 2 by 4 grid in a 500 by 300 window, the height is 300 less 20, so 280, and the
        // width is 280 * 2 / 4 = 140. For a 4 by 1 grid, the width is 480 and the height is 480 /
        // 4 = 120.
        Assert.Equal(new Vector2(width, height), RenderTextureData.CalculateTextureSize(data, x, y, new Rect(0, 0, 500, 300)));
        data.CalculateTextureCentre(20, 3);
        // The expected centres are (83, 135) for the first case and (253, 55) for the second.
        Assert.Equal(new Vector2(13 + width / 2, -5 + height / 2), data.textureCentre);
    }

    static SpawnItem Item(string name, SpawnItemSettings settings) => new SpawnItem { prefab = Engine.Asset(new GameObject(name)), itemSettings = settings };

    // Forced minimums count in the roll, caps hold, chance 0 is never drawn; separated items take a clear zone, or none.
    [Fact]
    public void SpawnPrefabs_CountsChancesAndSeparation()
    {
        // A fixed seed makes the random rolls repeat between runs.
        Random.seed = 11;
        // The shelf starts inactive, so spawning happens only through the explicit SpawnItems
        // call.
        GameObject shelf = Off("Shelf");
        shelf.AddComponent<Room>();
        var counts = new ItemCollection { generalItemSettings = new(), settings = new() { minCount = 6, maxCount = 6, equalSpawnChance = false, separateItems = false } };
        counts.spawnZones.Add(new ItemSpawnZone { zoneType = SpawnZoneType.Box, localPosition = new Vector3(20, 0, 0), localScale = new Vector3(9, 1, 9) });
        counts.items.Add(Item("A", new() { forceMinSpawnCount = true, minSpawnCount = 2 }));
        counts.items.Add(Item("B", new() { chance = 1, forceMaxSpawnCount = true, maxSpawnCount = 1 }));
        counts.items.Add(Item("C", new() { chance = 3 }));
        var apart = new ItemCollection { generalItemSettings = new(), settings = new() { minCount = 3, maxCount = 3, priority = 2 } };
        // Two point zones serve three D items. Separation leaves the third item without a clear
        // zone.
        foreach (float x in new[] { 1f, 9f }) apart.spawnZones.Add(new ItemSpawnZone { zoneType = SpawnZoneType.Point, localPosition = new Vector3(x, 1, 1) });
        apart.items.Add(Item("D", new()));
        var spawner = shelf.AddComponent<SpawnPrefabs>();
        spawner.itemCollections = new List<ItemCollection> { apart, counts };
        spawner.SpawnItems();
        int Count(string name) => Kids(shelf.transform, name + "_").Count;
        // Children are named after their prefab plus "_". A's two forced spawns count toward the
        // six, and C makes up the rest.
        Assert.Equal((2, 6), (Count("A"), Count("A") + Count("B") + Count("C")));
        Assert.InRange(Count("B"), 0, 1);
        // D items appear only at x 1 and 9, one per zone.
        Assert.Equal(new[] { 1f, 9f }, Kids(shelf.transform, "D_").Select(d => d.position.x).OrderBy(x => x));
    }

    // A zone at the spawner's origin spawns there, a set scale holds on a unit prefab, and a second call spawns a capped item again.
    [Fact]
    public void SpawnPrefabs_SpawnsAtTheOriginToScaleOnEveryCall()
    {
        GameObject shelf = Off("Rack");
        shelf.AddComponent<Room>();
        var origin = new ItemCollection { generalItemSettings = new(), settings = new() };
        origin.spawnZones.Add(new ItemSpawnZone { zoneType = SpawnZoneType.Point });
        // The scale is forced to (2, 2, 2) and the count is capped at 1.
        origin.items.Add(Item("E", new() { forceScale = true, minScale = new Vector3(2, 2, 2), forceMaxSpawnCount = true, maxSpawnCount = 1 }));
        var spawner = shelf.AddComponent<SpawnPrefabs>();
        spawner.itemCollections = new List<ItemCollection> { origin };
        spawner.SpawnItems();
        spawner.SpawnItems();
        // The cap holds within one call, so two calls give two E items.
        Assert.Equal(2, Kids(shelf.transform, "E_").Count);
        Assert.All(Kids(shelf.transform, "E_"), e => Assert.Equal((Vector3.zero, new Vector3(2, 2, 2)), (e.position, e.localScale)));
    }

    [Fact]
    public void SpawnItem_PrefabBoundsReadTheRootsMesh()
    {
        var item = new SpawnItem { prefab = Engine.Asset(Part(new Vector3(1, 2, 3), new Vector3(2, 2, 2), new Material()).gameObject) };
        item.DeterminePrefabBounds();
        // A unit box at (1, 2, 3), scaled by 2, must give bounds centred there with size 2 on each
        // axis.
        Near(new Vector3(1, 2, 3), item.prefabBounds.center);
        Near(new Vector3(2, 2, 2), item.prefabBounds.size);
    }

    [Fact]
    public void PointInBox_StaysInsideATurnedBox()
    {
        Random.seed = 3;
        Transform box = new GameObject("Zone").transform;
        (box.position, box.rotation, box.localScale) = (new Vector3(5, 0, 5), Quaternion.Euler(0, 45, 0), new Vector3(4, 1, 0.2f));
        for (int i = 0; i < 20; i++)
        {
            Vector3 local = box.InverseTransformPoint(GeoHelper.PointInBox(box));
            // Every sampled point, taken back into the box's local space, must lie within half a
            // unit on each axis. The 0.001 margin allows for float error.
            Assert.True(Mathf.Max(Mathf.Abs(local.x), Mathf.Abs(local.y), Mathf.Abs(local.z)) <= 0.501f, local.ToString());
        }
    }

    [Theory]
    [InlineData(Cat.Medium, Cat.Large, true, 1, 1050f)] // fits, region under its cap, the preferred region
    [InlineData(Cat.Small, Cat.Any, false, 2, 700f)]    // fits loosely, region at its cap, not preferred
    [InlineData(Cat.Large, Cat.Small, true, 1, -1f)]    // too big for the slot
    public void KeyItemPlaceholder_Suitability(Cat item, Cat slot, bool preferred, int placed, float expected)
    {
        Room room = Off("Hold").AddComponent<Room>();
        room.itemsSpawned = 3; // costs 0.3
        var holder = Off("Slot").AddComponent<KeyItemPlaceholder>();
        (holder.category, holder.room) = (slot, room);
        var key = Off("Keycard").AddComponent<KeyItem>();
        key.category = item;
        // Table(n) maps region None to a Keycard count of n. The key's name "Keycard" is the entry
        // it looks up.
        Dictionary<PrimaryRegionType, Dictionary<string, int>> Table(int n) => new() { [PrimaryRegionType.None] = new() { ["Keycard"] = n } };
        // Passing None makes the call's region match the tables' region, which is the preferred
        // case. Standard does not match. The placed counts are compared against a cap table of 2.
        float score = holder.CalculateSuitability(preferred ? PrimaryRegionType.None : PrimaryRegionType.Standard, key, Table(placed), Table(2));
        if (expected < 0) Assert.Equal(-1f, score);
        else Assert.InRange(score, expected - 0.3f, expected + 0.7f);
    }

    // With key items in the scene, an empty slot in the list is passed over, and an item listed for one region only is placed.
    [Fact]
    public void KeyItemSystem_PlacesAnItemOfOneRegionPastAnEmptySlot()
    {
        Level();
        // The fuse is a prefab asset that allows one spawn in region None.
        var fuse = Engine.Asset(new GameObject("Fuse")).AddComponent<KeyItem>();
        (fuse.priority, fuse.minCount, fuse.maxCount, fuse.category) = (0, 1, 1, Cat.Any);
        fuse.keyItemRegionSpawnInfo.Add(new KeyItem.ItemRegionSpawnInfo { regionName = PrimaryRegionType.None, maxSpawnCount = 1 });
        var system = Off("FuseSystem").AddComponent<KeyItemSystem>();
        // The null first entry must be skipped without stopping the placement.
        system.keyItems = new List<KeyItem> { null, fuse };
        // A single MoveNext runs the coroutine only up to its first yield.
        system.OnGenerationComplete().MoveNext();
        Program.Run("frames 1"); // the used placeholder goes
        Assert.Single(Object.FindObjectsOfType<KeyItem>(), k => k.name == "Fuse Key Item: (0)");
    }

    // A kept object blocks the cells |dx| + |dz| <= distance around it, on its own floor only.
    [Theory]
    [InlineData(7, 0, 5, true)]
    [InlineData(6, 0, 6, true)]
    [InlineData(7, 0, 6, false)]
    [InlineData(5, 1, 5, false)]
    public void SeparateObjects_ShouldSkipNodeWithinTheDistance(int x, int y, int z, bool skip)
    {
        var kept = Off("Kept").AddComponent<SeparateObjects>();
        kept.RegionNode = new Vector3(5, 0, 5);
        // From kept node (5, 0, 5) at distance 2: (7, 0, 5) gives 2 and (6, 0, 6) gives 1 + 1 = 2,
        // so both are skipped. (7, 0, 6) gives 3, and (5, 1, 5) is on another floor, so neither is
        // skipped.
        Assert.Equal(skip, SeparateObjects.ShouldSkipNode(new List<SeparateObjects> { kept }, 2, new Vector3(x, y, z), false, 0));
    }
}
