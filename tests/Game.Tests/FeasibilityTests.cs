using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GatewayMisc;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.RoomBuilding;
using UnityEngine;
using Xunit;
using Host = Example.Program;

namespace Game.Tests
{
    public class FeasibilityTests
    {
        static Room Piece(string name, RoomStructure type, Vector3 node, float yaw, ConnectorType shape = ConnectorType.Room,
            StairStructure stairs = StairStructure.None, int doors = 0)
        {
            var room = new GameObject(name).AddComponent<Room>();
            Example.Scenes.Set(room, "roomType", type);
            Example.Scenes.Set(room, "roomConnectionsType", shape);
            Example.Scenes.Set(room, "stairsType", stairs);
            Example.Scenes.Set(room, "category", stairs == StairStructure.None ? RoomCategory.GeneralCategory : RoomCategory.Shaft);
            for (int i = 0; i < doors; i++) room.roomDoorData.Add(new DoorData());
            room.RegionNode = node;
            room.RoomNodes = new List<Vector3> { node };
            room.transform.rotation = Quaternion.Euler(0, yaw, 0);
            return room;
        }

        // The route through a generated level: from the start room's exit to the end room's, through grid
        // neighbours, with a path cube a room and a lever in the stretch before each entry into a shaft.
        [Fact]
        public void Route_JoinsStartToEnd_WithLeversBeforeEachShaft()
        {
            PlayerTests.Level(4);
            var check = Object.FindObjectOfType<FeasibilityCheck>();
            var route = (List<GameObject>)typeof(FeasibilityCheck).GetField("finalRooms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(check);
            Room start = GameObject.Find("StartRoom (0)").GetComponent<Room>(), end = GameObject.Find("EndRoom (0)").GetComponent<Room>();
            List<Room> rooms = route.Select(r => r.GetComponent<Room>()).ToList();

            Assert.Equal(start.RoomNodes[0] - start.transform.forward, rooms[0].RegionNode);
            Assert.Equal(end.RoomNodes[0] - end.transform.forward, rooms[rooms.Count - 1].RegionNode);
            for (int i = 1; i < rooms.Count; i++)
                Assert.Equal(1f, (rooms[i].RegionNode - rooms[i - 1].RegionNode).magnitude, 3);
            Assert.Equal(rooms.Count, Engine.SceneObjects().Single(g => g.name == "PathCubeParent").transform.childCount);
            int cut = 0, cuts = 0;
            for (int i = 1; i < rooms.Count; i++)
            {
                if (rooms[i].Category != RoomCategory.Shaft || rooms[i - 1].Category == RoomCategory.Shaft) continue;
                Assert.Contains(route.Skip(cut).Take(i - cut), r => r.GetComponentsInChildren<Switcher>().Any(s => s.name.EndsWith("_added")));
                cut = i;
                cuts++;
            }
            Assert.True(cuts > 0);
        }

        // A start room whose corridor leads nowhere: the search gives up without reaching the end room, and the
        // check still finishes, with no route and its path cubes put away.
        [Fact]
        public void NoRouteToEndRoom_CheckFinishesWithoutRoute()
        {
            GameObject cubes = null;
            PlayerTests.Bare(() =>
            {
                Transform rooms = new GameObject("RoomParent").transform;
                Piece("StartRoom (0)", RoomStructure.Room, new Vector3(5, 0, 6), 0).transform.parent = rooms;
                Piece("EndRoom (0)", RoomStructure.Room, new Vector3(20, 0, 20), 0).transform.parent = rooms;
                Piece("Corridor", RoomStructure.Corridor, new Vector3(5, 0, 5), 0, ConnectorType.Straight).transform.parent = new GameObject("CorridorParent").transform;
                cubes = new GameObject("PathCubeParent");
                new GameObject("FeasibilityCheck").AddComponent<FeasibilityCheck>().doPathfinding = true;
            });
            Assert.False(cubes.activeSelf);
            Assert.Equal(0, cubes.transform.childCount);
        }

        // Each corridor shape opens onto the cells its doors face, turned with the piece.
        [Theory]
        [InlineData(ConnectorType.Straight, 0f, "(5.0, 0.0, 4.0) (5.0, 0.0, 6.0)")]
        [InlineData(ConnectorType.Corner, 90f, "(4.0, 0.0, 5.0) (5.0, 0.0, 6.0)")]
        [InlineData(ConnectorType.TJunction, 0f, "(5.0, 0.0, 4.0) (4.0, 0.0, 5.0) (6.0, 0.0, 5.0)")]
        [InlineData(ConnectorType.FourWay, 90f, "(4.0, 0.0, 5.0) (6.0, 0.0, 5.0) (5.0, 0.0, 6.0) (5.0, 0.0, 4.0)")]
        public void SurroundingNodes_FollowShapeAndFacing(ConnectorType shape, float yaw, string expected)
        {
            PlayerTests.Bare(() => { });
            Room room = Piece("Corridor", RoomStructure.Corridor, new Vector3(5, 0, 5), yaw, shape);
            Assert.Equal(expected, string.Join(" ", new GWPathNodeMethods().surroundingNodeList(room)));
        }

        // Shafts link the floors above and below their piece, and their one door leads out behind them.
        [Theory]
        [InlineData(StairStructure.Bottom, 1, "(5.0, 2.0, 5.0) (5.0, 1.0, 4.0)")]
        [InlineData(StairStructure.Top, 1, "(5.0, 0.0, 5.0) (5.0, 1.0, 4.0)")]
        [InlineData(StairStructure.NoExitMiddle, 0, "(5.0, 2.0, 5.0) (5.0, 0.0, 5.0)")]
        public void ShaftHandler_LinksFloorsAndDoor(StairStructure part, int doors, string expected)
        {
            PlayerTests.Bare(() => { });
            Room shaft = Piece("Shaft", RoomStructure.Room, new Vector3(5, 1, 5), 0, stairs: part, doors: doors);
            Assert.Equal(expected, string.Join(" ", new GWPathNodeMethods().shaftHandler(shaft)));
        }

        // Rooms are looked up on the node's floor by their region node, never the start or end room.
        [Fact]
        public void NodeToRoom_FindsRoomOnItsFloorButNotStart()
        {
            Room corridor = null;
            PlayerTests.Bare(() =>
            {
                var check = new GameObject("FeasibilityCheck").AddComponent<FeasibilityCheck>();
                check.enabled = false;
                for (int y = 0; y < 2; y++) check.RoomList.Add(new List2D());
                corridor = Piece("Corridor", RoomStructure.Corridor, new Vector3(3, 1, 2), 0, ConnectorType.Straight);
                check.RoomList[1].roomObject.Add(corridor.gameObject);
                check.RoomList[1].roomObject.Add(Piece("StartRoom (0)", RoomStructure.Room, new Vector3(4, 1, 2), 0).gameObject);
            });
            var methods = new GWPathNodeMethods();
            methods.Initialise();
            Assert.Same(corridor, methods.NodeToRoom(new Vector3(3, 1, 2)));
            Assert.Same(corridor.gameObject, methods.NodeToRoomObject(new Vector3(3, 1, 2)));
            Assert.Null(methods.NodeToRoom(new Vector3(4, 1, 2)));
            Assert.Null(methods.NodeToRoom(new Vector3(3, 1, 3)));
        }

        // The straight corridor's four lever spots give levers whose orients follow their spot's turn.
        [Theory]
        [InlineData(0, Orient.NegY, Orient.NegX)]
        [InlineData(1, Orient.NegY, Orient.PosX)]
        [InlineData(2, Orient.PosY, Orient.NegX)]
        [InlineData(3, Orient.PosY, Orient.PosX)]
        public void StraightLeverSpots_GiveOrients(int spot, Orient a, Orient b)
        {
            PlayerTests.Bare(() => { });
            LeverValues values = new LeverValuesList().StraightCorridorLevers[spot];
            var lever = new GameObject("Lever").AddComponent<Switcher>();
            lever.transform.rotation = Quaternion.Euler(values.Rotation);
            lever.DetermineOrientation();
            Assert.Equal(a, lever.orientA);
            Assert.Equal(b, lever.orientB);
        }
    }
}
