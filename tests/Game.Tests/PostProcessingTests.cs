/*
 * Checks what runs on a generated level: occlusion that shows or hides renderers by the camera's
 * cell, cullers that keep a moving body registered in the cell it is in, light culling with shadow
 * fading, and generic lights with their bulb materials. Every test of the first class shares one
 * level, built once by the Level fixture from seed 7 with an added crate. LookFrom places the
 * camera by moving the kinematic player. Because the level is shared, the tests that change a
 * lamp's switch type, node connections or a bulb reset them in finally blocks. The second class
 * builds bare scenes with no level.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Lighting;
using Solnelix.LevelGenerationTool.Occlusion;
using Solnelix.LevelGenerationTool.Regions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The post-processing of a level built in the example's game scene (seed 7), one level for every check.
    public class PostProcessingTests : IClassFixture<PostProcessingTests.Level>
    {
        /// <summary>
        /// xUnit makes one instance of this fixture for the test class and passes it to each test's
        /// constructor, so every test sees what earlier tests left in the level.
        /// </summary>
        public sealed class Level
        {
            public readonly Rigidbody crate;

            public Level()
            {
                Rigidbody body = null;
                // The crate is made in setUp, after the game scene starts and before the wait for
                // the generator, so it is in the level when post-processing runs; without gravity
                // it stays where placed until a test gives it a velocity.
                PlayerTests.Level(7, () =>
                {
                    // A loose body on the culled layer inside the level, for the moving culler to follow.
                    GameObject go = Scenes.Make("Crate", GameObject.Find("LevelGenerationExample").transform, new Vector3(335, 2, 115));
                    go.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(Vector3.one);
                    go.AddComponent<MeshRenderer>();
                    body = go.AddComponent<Rigidbody>();
                    body.useGravity = false;
                });
                crate = body;
                // The tests carry the player's camera where they look from.
                Object.FindObjectOfType<PlayerController>().GetComponent<Rigidbody>().isKinematic = true;
            }
        }

        readonly Level level;
        public PostProcessingTests(Level level) { this.level = level; }

        /// <summary>
        /// Matches names that start with the kind and " (", so Rooms("GeneralRoom") takes
        /// "GeneralRoom (3)" but not "GeneralRoomBig (0)".
        /// </summary>
        static Room[] Rooms(string kind) { return Object.FindObjectsOfType<Room>().Where(r => r.name.StartsWith(kind + " (")).ToArray(); }
        static Renderer Shell(Room room) { return room.ActiveModel.GetComponentsInChildren<Renderer>().Single(r => r.name == "Shell"); }
        /// <summary>
        /// Adding half a cuboid moves from the point the conversion returns to the middle of that
        /// cell.
        /// </summary>
        static Vector3 Centre(Vector3 node) { return RegionManager.Instance.ConvertRegionNodeToShipWorldSpace(node) + Settings.HalfCuboidDim; }
        // Per axis, the way toward the middle of the ship.
        static Vector3 Inward(Vector3 p)
        {
            // Mathf.Sign gives 1 for zero or more and -1 below, so each axis gets 1 or -1: a point
            // with x below the middle gets +1 in x, and one on the middle plane also gets +1.
            Vector3 d = Settings.ShipPos + Settings.ShipDim * 0.5f - p;
            return new Vector3(Mathf.Sign(d.x), Mathf.Sign(d.y), Mathf.Sign(d.z));
        }
        static VisibilityData Data(Vector3 world) { return BakedOcclusion.Instance.GetData(world); }

        /// <summary>
        /// Null when no corridor piece sits on the node; Unity's Vector3 equality allows a small
        /// tolerance.
        /// </summary>
        static Room Piece(Vector3 node) { return GameObject.Find("CorridorParent").GetComponentsInChildren<Room>().FirstOrDefault(p => p.RegionNode == node); }
        // The middle of a straight run of corridor pieces nine cells long along x.
        static Vector3 StraightRun()
        {
            // The first corridor node with pieces at every offset from -4 to 4 along x; First
            // throws if the level has no such run.
            return GameObject.Find("CorridorParent").GetComponentsInChildren<Room>().Select(p => p.RegionNode)
                .First(n => Enumerable.Range(-4, 9).All(i => Piece(n + Vector3.right * i) != null));
        }

        static void LookFrom(Vector3 at, Vector3 toward)
        {
            // The camera is a child of the player, so the player is turned first and then shifted
            // by the gap from the camera to the target point; turning after the shift would move
            // the camera off it. Two frames then let the culling react.
            Transform cam = References.Cam.transform, player = cam.parent;
            player.rotation = Quaternion.LookRotation(toward - at);
            player.position += at - cam.position;
            Program.Run("frames 2");
        }

        [Fact]
        public void Occlusion_ShowsWhatTheCameraCellSeesAndHidesTheRest()
        {
            Room start = Rooms("StartRoom")[0];
            Vector3 startAt = Centre(start.RoomNodes[0]);
            // far is the room whose shell centre lies farthest from the start room's first cell;
            // seen from either room, the other must be hidden.
            Room far = Object.FindObjectsOfType<Room>().Where(r => r.RoomNodes.Count > 0).OrderBy(r => Vector3.Distance(Shell(r).bounds.center, startAt)).Last();
            LookFrom(startAt, startAt + Vector3.forward);
            Assert.True(Shell(start).enabled);
            Assert.False(Shell(far).enabled);

            Vector3 farAt = Centre(far.RoomNodes[0]);
            LookFrom(farAt, farAt + Vector3.forward);
            Assert.True(Shell(far).enabled);
            Assert.False(Shell(start).enabled);
        }

        // Standing in a straight corridor, the camera sees the pieces ahead along it; one behind it, out of the search's reach, is hidden.
        [Fact]
        public void Occlusion_SeesAlongAStraightCorridor()
        {
            Vector3 node = StraightRun();
            LookFrom(Centre(node), Centre(node + Vector3.right * 4));
            Assert.True(Shell(Piece(node + Vector3.right * 4)).enabled);
            Assert.False(Shell(Piece(node - Vector3.right * 3)).enabled);
        }

        // A body that moves from a hidden cell into a visible one, the cell behind the camera's, is shown there with no
        // visibility update between.
        [Fact]
        public void MovingBody_IsShownAsItEntersAVisibleCell()
        {
            Vector3 node = StraightRun();
            LookFrom(Centre(node), Centre(node + Vector3.right));
            Renderer crate = level.crate.GetComponent<Renderer>();
            // Starts two cells behind the camera's cell and 3 units along z, where it must be
            // hidden; it then moves along +x for 20 frames and must end in the cell just behind
            // the camera's.
            level.crate.position = Centre(node - Vector3.right * 2) + Vector3.forward * 3;
            Program.Run("frames 2");
            Assert.False(crate.enabled);

            level.crate.velocity = Vector3.right * 20;
            Program.Run("frames 20");
            level.crate.velocity = Vector3.zero;
            Assert.Same(Data(Centre(node - Vector3.right)), Data(level.crate.position));
            Assert.True(crate.enabled);
        }

        [Fact]
        public void Cullers_GoOnEveryRendererOfTheMask_AndAMovingBodyReRegistersWhereItGoes()
        {
            // The failure message names the renderer's parent and the renderer, to show which one
            // lacks a culler.
            Assert.All(Object.FindObjectsOfType<Renderer>().Where(r => r.gameObject.layer == 0), r => Assert.True(r.GetComponent<RenderCuller>() != null, r.transform.parent.name + "/" + r.name));
            RenderCuller culler = level.crate.GetComponent<RenderCuller>();
            // The crate has a moving culler, registered only in the cell that holds it.
            Assert.False(culler.isStatic);
            Assert.NotNull(level.crate.GetComponent<MoveRenderCuller>());
            VisibilityData from = Data(level.crate.position);
            Assert.Equal(new[] { from }, culler.Assigned);

            // After moving along z and two frames to settle, the culler must list only the new
            // cell, the new cell must list it, and the old cell must not.
            level.crate.velocity = new Vector3(0, 0, 50);
            Program.Run("frames 10");
            level.crate.velocity = Vector3.zero;
            Program.Run("frames 2");
            VisibilityData to = Data(level.crate.position);
            Assert.NotSame(from, to);
            Assert.Equal(new[] { to }, culler.Assigned);
            Assert.Contains(culler, to.Assigned);
            Assert.DoesNotContain(culler, from.Assigned);
        }

        [Fact]
        public void LightCulling_SwitchesLightsWithTheirCells_AndFadesShadowsWithDistance()
        {
            Light lamp = Rooms("GeneralRoom")[0].RoomLights[0].GetComponent<Light>();
            Vector3 under = lamp.transform.position + Vector3.down * 3;
            // Seen from 3 units below the first general room's first lamp, the lamp is on with
            // soft full-strength shadows and the light farthest away is off.
            LookFrom(under, under + Vector3.forward);
            Light far = Object.FindObjectsOfType<Light>().OrderBy(l => Vector3.Distance(l.transform.position, under)).Last();
            Assert.True(lamp.enabled);
            Assert.False(far.enabled);
            Assert.Equal(LightShadows.Soft, lamp.shadows);
            Assert.Equal(1f, lamp.shadowStrength);
            Assert.Equal(1.2f, lamp.intensity); // PostRender gave back what PreCull scaled

            // The far corner of the lamp's reach: still lit, beyond the shadow band.
            Vector3 corner = under + Vector3.Scale(Inward(under), new Vector3(1, 0, 1)) * lamp.range * 0.99f;
            // From 0.99 of the range along both x and z toward the ship's middle, at the same
            // height (9.9 on each axis for a range of 10), the lamp stays on with no shadows.
            LookFrom(corner, corner + Vector3.forward);
            Assert.True(lamp.enabled);
            Assert.Equal(LightShadows.None, lamp.shadows);
        }

        // A light with no script that sets its intensity gets its own back after each render, not the dimmed one it was deployed with.
        [Fact]
        public void LightCulling_GivesAPlainLightItsOwnIntensityBack()
        {
            Light lamp = Rooms("GeneralRoom")[0].RoomLights[0].GetComponent<Light>();
            Vector3 under = lamp.transform.position + Vector3.down * 3;
            LookFrom(under, under + Vector3.forward);
            Light plain = Scenes.Make("PlainLight", null, under).AddComponent<Light>();
            plain.range = 5f;
            plain.intensity = 2f;
            // MoveNext runs the generation-complete enumerator up to its first yield, and
            // forceUpdate makes the frames after redo visibility; after two frames the new light
            // must be on at its own 2.
            LightCulling2.Instance.OnGenerationComplete().MoveNext();
            BakedOcclusion.Instance.forceUpdate = true;
            Program.Run("frames 2");
            Assert.True(plain.enabled);
            Assert.Equal(2f, plain.intensity);
        }

        [Fact]
        public void GenericLights_ComeOnAfterGeneration_ByTheirType()
        {
            GenericLight[] lights = Object.FindObjectsOfType<GenericLight>();
            Assert.All(lights, l => Assert.True(l.On));
            Assert.All(lights, l => Assert.Same(l.GetComponent<BulbShader>().onMaterial, l.GetComponent<BulbShader>().render.sharedMaterial));
            GenericLight normal = lights.First(l => l.ActualLightType == GenericLight.LightTypes.Normal);
            Assert.Equal(1.2f, normal.GetComponent<Light>().intensity);

            Light flicker = lights.First(l => l.ActualLightType == GenericLight.LightTypes.Flickering2).GetComponent<Light>();
            // The bounds are 0.15/1.1 to 0.75/1.1, about 0.136 to 0.682; over five frames the
            // intensity must stay inside them and take at least two different values.
            var seen = new HashSet<float>();
            for (int i = 0; i < 5; i++)
            {
                Program.Run("frames 1");
                Assert.InRange(flicker.intensity, 0.15f / 1.1f, 0.75f / 1.1f);
                seen.Add(flicker.intensity);
            }
            Assert.True(seen.Count > 1);
        }

        // A lamp on a switch, which starts off, is turned on and off again by toggling it.
        [Fact]
        public void GenericLight_TogglesOnItsSwitch()
        {
            GenericLight lamp = Object.FindObjectsOfType<GenericLight>().First(l => l.ActualLightType == GenericLight.LightTypes.Normal);
            Light light = lamp.GetComponent<Light>();
            // The lamp is shared with other tests, so finally sets its switch type back to None
            // and updates it again.
            lamp.switchType = GenericLight.SwitchType.Generic;
            try
            {
                lamp.UpdateLight();
                Assert.False(lamp.On);
                lamp.OnToggle();
                Assert.True(lamp.On);
                Assert.Equal(1.2f, light.intensity);
                lamp.OnToggle();
                Assert.False(lamp.On);
                Assert.Equal(0f, light.intensity);
            }
            finally
            {
                lamp.switchType = GenericLight.SwitchType.None;
                lamp.UpdateLight();
            }
        }

        [Fact]
        public void FinishGeneration_ReachesTheRoomsWithOnGenerationComplete()
        {
            // Assert.Equal compares element by element, so RoomLights must hold the room's lights
            // in the order GetComponentsInChildren returns them.
            Assert.All(Rooms("GeneralRoom"), r => Assert.Equal(r.GetComponentsInChildren<GenericLight>(), r.RoomLights));
            Assert.Empty(Rooms("StartRoom")[0].RoomLights);
        }

        [Fact]
        public void VisibilitySearch_CrossesOpenFacesOnly()
        {
            Room room = Rooms("GeneralRoom")[0];
            NodeData[] cells = room.RoomNodes.Select(n => LevelGeneration.Instance.nodeData[(int)n.x][(int)n.y][(int)n.z]).ToArray();
            NodeData start = cells[0];
            // across is the only cell differing from start in both x and z; Single throws if the
            // room has none or more than one.
            NodeData across = cells.Single(c => c.regionNode.x != start.regionNode.x && c.regionNode.z != start.regionNode.z);
            NodeData[] between = cells.Where(c => c != start && c != across).ToArray();
            Vector3 at = Centre(start.regionNode);
            LookFrom(at, Centre(across.regionNode));
            VisibilityData target = Data(Centre(across.regionNode));
            // The room's own no-culling faces are opened for the test and put back after it.
            bool[][] kept = cells.Select(c => (bool[])c.connectedNodesUDLRFB.Clone()).ToArray();
            try
            {
                // Connecting each in-between cell to both start and across gives the search a way
                // from start to across, so the target is found; cutting each in-between cell from
                // across removes that way and the target must drop out. The cloned arrays are
                // written back in finally.
                foreach (NodeData c in between) { NodeData.Connect(c, start); NodeData.Connect(c, across); }
                Assert.Contains(target, RealtimeOcclusion2.Instance.Find(at, new List<VisibilityData>()));
                foreach (NodeData c in between) NodeData.Disconnect(c, across);
                Assert.DoesNotContain(target, RealtimeOcclusion2.Instance.Find(at, new List<VisibilityData>()));
            }
            finally { for (int i = 0; i < cells.Length; i++) cells[i].connectedNodesUDLRFB = kept[i]; }

            // From a point outside the grid nothing is seen, and the camera cell stays.
            VisibilityData cam = BakedOcclusion.Instance.CamData;
            // ShipPos minus two cuboids on each axis lies in no cell: the search returns nothing
            // and the baked camera cell stays as it was.
            Assert.Empty(RealtimeOcclusion2.Instance.Find(Settings.ShipPos - Settings.CuboidDim * 2, new List<VisibilityData>()));
            Assert.Same(cam, BakedOcclusion.Instance.CamData);
        }

        [Fact]
        public void LightRegistersInTheCellsItsRangeReaches()
        {
            Light lamp = Rooms("GeneralRoom")[0].RoomLights[0].GetComponent<Light>();
            LightCull2 culler = lamp.GetComponent<LightCull2>();
            Vector3 p = lamp.transform.position, inward = Inward(p);
            // The lamp must be listed in its own cell and in the cell one range toward the ship's
            // middle on each axis, but not one cuboid width farther.
            Assert.Contains(culler, Data(p).Lights);
            Assert.Contains(culler, Data(p + inward * lamp.range).Lights);
            Assert.DoesNotContain(culler, Data(p + inward * (lamp.range + Settings.CuboidDim.x)).Lights);
        }

        [Fact]
        public void Bulb_SwapsToItsOffMaterialAtZeroAndToItsOnMaterialScaledOtherwise()
        {
            BulbShader bulb = Object.FindObjectsOfType<BulbShader>()[0];
            var block = new MaterialPropertyBlock();
            try
            {
                // At 0 the renderer takes the off material and the property block's _Color is that
                // material's colour; at 0.5 it takes the on material with red, green and blue
                // halved and alpha kept. finally sets the bulb back to 1.
                bulb.SetFromIntensity(0f);
                bulb.render.GetPropertyBlock(block);
                Assert.Same(bulb.offMaterial, bulb.render.sharedMaterial);
                Assert.Equal(bulb.offMaterial.color, block.GetColor("_Color"));

                bulb.SetFromIntensity(0.5f);
                bulb.render.GetPropertyBlock(block);
                Assert.Same(bulb.onMaterial, bulb.render.sharedMaterial);
                Color on = bulb.onMaterial.color;
                Assert.Equal(new Color(on.r * 0.5f, on.g * 0.5f, on.b * 0.5f, on.a), block.GetColor("_Color"));
            }
            finally { bulb.SetFromIntensity(1f); }
        }
    }

    // Post-processing parts in a scene of their own, with no level.
    public class PostProcessingPartsTests
    {
        // A bulb given neither material lights with the on shader and darkens with the off one.
        [Fact]
        public void Bulb_WithNoMaterialsAssigned_GlowsWhenOn()
        {
            BulbShader bulb = null;
            // The bulb gets a renderer but no on or off material; the shader names show which
            // material each intensity gives it.
            PlayerTests.Bare(() =>
            {
                GameObject lamp = new GameObject("Lamp");
                lamp.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(Vector3.one);
                bulb = lamp.AddComponent<BulbShader>();
                bulb.render = lamp.AddComponent<MeshRenderer>();
            });
            bulb.SetFromIntensity(1f);
            Assert.Equal("Self-Illumin/Diffuse", bulb.render.sharedMaterial.shader.name);
            bulb.SetFromIntensity(0f);
            Assert.Equal("Diffuse", bulb.render.sharedMaterial.shader.name);
        }

        // With no baked occlusion in the scene, a culler that lands in no cell leaves its renderer shown.
        [Fact]
        public void Culler_WithNoOcclusion_LeavesItsRendererShown()
        {
            Renderer rend = null;
            PlayerTests.Bare(() =>
            {
                GameObject box = new GameObject("Box");
                box.AddComponent<MeshFilter>().sharedMesh = Mesh.Box(Vector3.one);
                rend = box.AddComponent<MeshRenderer>();
                box.AddComponent<RenderCuller>();
            });
            // Two frames run before the renderer is checked.
            Program.Run("frames 2");
            Assert.True(rend.enabled);
        }
    }
}
