using System.Collections.Generic;
using System.Linq;
using GatewayMisc;
using Solnelix.LevelGenerationTool.Helper;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RuleTests
    {
        // RoundToDP floors to the given decimal place rather than rounding (comment: 1.239 -> 1.23, -1.231 -> -1.24).
        [Theory]
        [InlineData(1.239f, 2, 1.23f)]
        [InlineData(-1.231f, 2, -1.24f)]
        [InlineData(5.99f, 0, 5f)]
        public void RoundToDP_FloorsEachAxisToDecimalPlace(float v, int dp, float expected)
        {
            Vector3 r = MathHelper.RoundToDP(new Vector3(v, v, v), dp);
            Assert.Equal(expected, r.x, 4);
            Assert.Equal(expected, r.y, 4);
            Assert.Equal(expected, r.z, 4);
        }

        // RoundToNearest floors to a multiple of the step (7.3 step 2 -> 6); negatives go down.
        [Theory]
        [InlineData(7.3f, 2f, 6f)]
        [InlineData(-0.5f, 10f, -10f)]
        [InlineData(20f, 10f, 20f)]
        public void RoundToNearest_FloorsToMultipleOfStep(float v, float step, float expected)
        {
            Assert.Equal(expected, MathHelper.RoundToNearest(v, step), 4);
        }

        [Fact]
        public void RoundToNearest_VectorStep_UsesEachAxisOwnStep()
        {
            Vector3 r = MathHelper.RoundToNearest(new Vector3(7.3f, 25f, -1f), new Vector3(2f, 10f, 4f));
            Assert.Equal(new Vector3(6f, 20f, -4f), r);
        }

        // Weighted pick: only indices with positive weight are returned, in proportion to their weight.
        [Fact]
        public void RandomSelection_PicksOnlyWeightedIndicesInProportion()
        {
            Random.seed = 1234;
            var weights = new List<float> { 0f, 1f, 0f, 3f };
            int[] counts = new int[weights.Count];
            for (int i = 0; i < 4000; i++)
            {
                int pick = MathHelper.RandomSelection(weights);
                Assert.InRange(pick, 0, weights.Count - 1);
                counts[pick]++;
            }
            Assert.Equal(0, counts[0]);
            Assert.Equal(0, counts[2]);
            Assert.InRange(counts[3] / (float)counts[1], 2.5f, 3.5f);
            Assert.Equal(new List<float> { 0f, 1f, 0f, 3f }, weights); // input not rewritten
        }

        // Empty list gives -1; a list whose running sum never exceeds the draw (all zero) gives 0.
        [Theory]
        [InlineData(new float[0], -1)]
        [InlineData(new float[] { 0f, 0f, 0f }, 0)]
        public void RandomSelection_DegenerateWeights(float[] weights, int expected)
        {
            Random.seed = 7;
            Assert.Equal(expected, MathHelper.RandomSelection(new List<float>(weights)));
        }

        // Vectors that == calls equal find the same dictionary key.
        [Fact]
        public void Vector3Comparer_NearEqualKeysFindTheSameEntry()
        {
            var cells = new Dictionary<Vector3, int>(new Vector3Comparer()) { [new Vector3(15f, 1f, 13f)] = 1 };
            Vector3 near = new Vector3(15f, 1f, 13.000001f);
            Assert.True(cells.ContainsKey(near));
            Assert.True(cells.TryAdd(new Vector3(16f, 1f, 13f), 2) && !cells.TryAdd(near, 3));
        }

        [Fact]
        public void ConvertToList_AppendsToALongerList()
        {
            var list = new List<string> { "a", "b", "c" };
            Assert.Same(list, new[] { "d" }.ConvertToList(list));
            Assert.Equal(new[] { "a", "b", "c", "d" }, list);
        }

        // World point -> node: (p - ShipPos) / CuboidDim(10,10,10), floored; below ShipPos goes negative.
        [Theory]
        [InlineData(25f, 5f, 37f, 2, 0, 3)]
        [InlineData(-0.5f, -10.5f, -25f, -1, -2, -3)]
        [InlineData(30f, 0f, 70f, 3, 0, 7)]
        public void ConvertPointToRegionNode_FloorsShipLocalPositionByCuboid(float dx, float dy, float dz, int nx, int ny, int nz)
        {
            Engine.Reset();
            var manager = new GameObject("r").AddComponent<RegionManager>();
            Vector3 point = Settings.ShipPos + new Vector3(dx, dy, dz);

            Vector3 node = manager.ConvertPointToRegionNode(point);

            Assert.Equal(new Vector3(nx, ny, nz), node);
            // The node's lower corner (inverse mapping) holds the point within one cuboid.
            Vector3 corner = manager.ConvertRegionNodeToShipWorldSpace(node);
            Vector3 offset = point - corner;
            Assert.InRange(offset.x, 0f, Settings.CuboidDim.x - 0.001f);
            Assert.InRange(offset.y, 0f, Settings.CuboidDim.y - 0.001f);
            Assert.InRange(offset.z, 0f, Settings.CuboidDim.z - 0.001f);
        }

        // Orient -> unit axis vector (OrientTools) -> Orient (Switcher reads a lever whose local down
        // points along that vector) round trips for all six orients.
        [Theory]
        [InlineData(Orient.PosX)]
        [InlineData(Orient.NegX)]
        [InlineData(Orient.PosY)]
        [InlineData(Orient.NegY)]
        [InlineData(Orient.PosZ)]
        [InlineData(Orient.NegZ)]
        public void OrientToVector_RoundTripsThroughSwitcher(Orient orient)
        {
            Vector3 v = OrientTools.OrientToVector(orient);
            Assert.Equal(1f, v.magnitude, 5);
            Assert.Equal(1f, Mathf.Abs(v.x) + Mathf.Abs(v.y) + Mathf.Abs(v.z), 5);

            Engine.Reset();
            var lever = new GameObject("lever").AddComponent<Switcher>();
            lever.orientA = Orient.Null;
            lever.transform.rotation = Quaternion.FromToRotation(Vector3.down, v);
            lever.DetermineOrientation();

            Assert.Equal(orient, lever.orientA);
        }

        [Fact]
        public void OrientToVector_NullGivesZero()
        {
            Assert.Equal(Vector3.zero, OrientTools.OrientToVector(Orient.Null));
        }

        // InitCategoryData keeps one entry per category at its index: an entry out of place goes, the missing ones are added.
        [Fact]
        public void InitCategoryData_RealignsAShortListOutOfOrder()
        {
            var list = new List<RoomCategoryData> { new RoomCategoryData { category = RoomCategory.None, maxAmount = 2 }, new RoomCategoryData { category = RoomCategory.FancyCategory } };
            RoomCategoryData.InitCategoryData(ref list);
            Assert.Equal(System.Enum.GetValues<RoomCategory>(), list.Select(d => d.category));
            Assert.Equal(2, list[0].maxAmount);
        }

        // A from local down, B from local -x; (0,0,90) is the worked example in Switcher.cs.
        [Theory]
        [InlineData(0f, 0f, 0f, Orient.NegY, Orient.NegX)]
        [InlineData(0f, 90f, 0f, Orient.NegY, Orient.PosZ)]
        [InlineData(0f, 0f, 90f, Orient.PosX, Orient.NegY)]
        public void Switcher_SnapsAxisAlignedLever(float ex, float ey, float ez, Orient a, Orient b)
        {
            Engine.Reset();
            var lever = new GameObject("lever").AddComponent<Switcher>();
            lever.transform.rotation = Quaternion.Euler(ex, ey, ez);
            lever.DetermineOrientation();
            Assert.Equal(a, lever.orientA);
            Assert.Equal(b, lever.orientB);
        }

        // A direction matching no axis leaves the earlier value in place.
        [Fact]
        public void Switcher_NonAxisDirection_KeepsEarlierOrient()
        {
            Engine.Reset();
            var lever = new GameObject("lever").AddComponent<Switcher>();
            lever.orientA = Orient.PosZ;
            lever.transform.rotation = Quaternion.Euler(45f, 0f, 0f); // tips down, x stays put
            lever.DetermineOrientation();
            Assert.Equal(Orient.PosZ, lever.orientA);
            Assert.Equal(Orient.NegX, lever.orientB);
        }
    }
}
