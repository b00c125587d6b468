/*
 * Keeps one cell's visibility record for occlusion and light culling: the set of cells and light
 * cullers visible from it, the render cullers assigned to it, and its six neighbouring cells.
 * Neighbours and nearby rooms are read from the scene's BakedOcclusion, which is found once and
 * cached in a static field. All six-element arrays and side lists share the index order of
 * CanSeeToDirection: up, down, left, right, forward, back. NearRenderers is computed lazily on
 * first read, then cached.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix.LevelGenerationTool.Helper;
using Solnelix.LevelGenerationTool.Generation;
using Solnelix.LevelGenerationTool.Regions;

namespace Solnelix.LevelGenerationTool.Occlusion {
    public class VisibilityData : ScriptableObject {

	    public Vector3 position;
	    public VisibilityData cameFrom;
	    public int cameFromID;
	    /// <summary>
	    /// The linch fields and searchID are only stored here; other code reads and writes them.
	    /// </summary>
	    public int currentLinch;
	    public int highestLinch;
	    public bool isLinch;
	    public int linchDistance;
	    private NodeData nodeData;

	    // Visible data
	    private bool nearRenderers;
	    private bool nearRenderersTested;
	    // End Visible data

	    private static BakedOcclusion occlusion;

	    /// <summary>
	    /// Public and returned by Datas and VisibleVisibilityData as the same live set, so changes
	    /// made through any of them are seen by all.
	    /// </summary>
	    public HashSet<VisibilityData> datas = new HashSet<VisibilityData>();
	    public HashSet<LightCull2> lights = new HashSet<LightCull2>();

	    public int searchID = -1;
	    public System.Collections.Generic.Dictionary<Ray, Color> reasonRays = new Dictionary<Ray, Color>();

	    public int sideID = -1;

	    public bool[] allowedDirections = new bool[6];

        /// <summary>
        /// A list, not a set: it can hold the same culler twice, and RemoveFromAssigned then
        /// removes only the first copy.
        /// </summary>
        private List<RenderCuller> assignedCullersList = new List<RenderCuller>();

	    /// <summary>
	    /// Filled by either CalculateSides overload in direction-index order; calling one twice
	    /// appends six more entries, and GetNodeSide still reads the first six.
	    /// </summary>
	    private List<VisibilityData> sides = new List<VisibilityData>();

	    public enum RenderStatus {
		    None,
		    Show,
		    Hide,
	    }

	    private static List<Vector3> directions = new List<Vector3>();

	    /// <summary>
	    /// A cell already in the set is ignored, so repeated adds are harmless.
	    /// </summary>
	    public void AddToVisible(VisibilityData _data) {
		    if (!datas.Contains(_data)) {
			    datas.Add(_data);
		    }
	    }

	    public void AddToVisible(LightCull2 _culler) {
		    if (!lights.Contains(_culler)) {
			    lights.Add(_culler);
		    }
	    }

        public void AddToAssigned(RenderCuller _culler) {
            assignedCullersList.Add(_culler);
        }

	    public bool IsAssigned(RenderCuller _culler) {
            return assignedCullersList.Contains(_culler);
        }

	    public bool IsDataVisible(VisibilityData _data) {
		    if (_data != null && datas.Contains(_data)) {
			    return true;
		    }
		    return false;
	    }

	    public HashSet<VisibilityData> Datas {
		    get {
			    return datas;
		    }
	    }

	    public HashSet<VisibilityData> VisibleVisibilityData {
		    get {
			    return datas;
		    }
	    }

	    public List<RenderCuller> Assigned {
		    get {
			    return assignedCullersList;
		    }
	    }

	    public void RemoveFromAssigned(RenderCuller _culler) {
            assignedCullersList.Remove(_culler);
	    }

	    public HashSet<LightCull2> Lights {
		    get {
			    return lights;
		    }
	    }

	    /// <summary>
	    /// Fills the shared list on first use; an index outside 0 to 5 throws from the list
	    /// indexer.
	    /// </summary>
	    public static Vector3 CanSeeToDirection(int _canSeeIndex) {
		    if (directions.Count == 0) {
			    directions.Add(Vector3.up);
			    directions.Add(Vector3.down);
			    directions.Add(Vector3.left);
			    directions.Add(Vector3.right);
			    directions.Add(Vector3.forward);
			    directions.Add(Vector3.back);
		    }
		    return directions[_canSeeIndex];
	    }

	    /// <summary>
	    /// Opposite directions are neighbouring indices (0 and 1, 2 and 3, 4 and 5); any other
	    /// input is logged and answered with 0.
	    /// </summary>
	    public static int GetOppositeDirection(int _canSeeDirection) {
		    switch (_canSeeDirection) {
			    case 0:
				    return 1;
			    case 1:
				    return 0;
			    case 2:
				    return 3;
			    case 3:
				    return 2;
			    case 4:
				    return 5;
			    case 5:
				    return 4;
			    default:
				    Debug.Log("Invalid can see");
				    return 0;
		    }
	    }

	    /// <summary>
	    /// Scans the 3x3x3 block of region nodes around this cell and stops at the first in-bounds
	    /// cell whose node has a room, e.g. node (4,2,7) checks x 3 to 5, y 1 to 3, z 6 to 8. If
	    /// none is found, nearRenderers stays false.
	    /// </summary>
	    public void NearbyRenderer() {
		    nearRenderersTested = true;
		    Vector3 nodes = RegionManager.Instance.ConvertPointToRegionNode(position);
		    VisibilityData vis = null;
		    if (CheckBoundariesLG.NodeWithinShipBounds(nodes)) {
			    vis = Occlusion.GetData(position);
		    }

		    Vector3 bottomCorner = nodes - Vector3.one;
		    Vector3 upperCorner = nodes + Vector3.one;

		    for (int x = (int)bottomCorner.x; x <= (int)upperCorner.x; ++x) {
			    for (int y = (int)bottomCorner.y; y <= (int)upperCorner.y; ++y) {
				    for (int z = (int)bottomCorner.z; z <= (int)upperCorner.z; ++z) {
					    if (CheckBoundariesLG.NodeWithinShipBounds(new Vector3(x, y, z))) {
						    vis = Occlusion.GetData(x, y, z);
						    if (vis != null && !ReferenceEquals(vis.Node, null) && vis.Node.nodeRoom != null) {
							    nearRenderers = true;
							    return;
						    }
					    }
				    }
			    }
		    }
	    }

	    public bool NearRenderers {
		    get {
			    if (nearRenderersTested) {
				    return nearRenderers;
			    }
			    NearbyRenderer();
			    return nearRenderers;
		    }
	    }

	    public NodeData Node {
		    get {
			    return nodeData;
		    }
		    set {
			    nodeData = value;
		    }
	    }

	    private static BakedOcclusion Occlusion {
		    get {
			    if (occlusion == null) {
				    occlusion = GameObject.FindObjectOfType<BakedOcclusion>();
			    }
			    return occlusion;
		    }
	    }

	    // If a square has been found which doesn't have a Data for it, it's probably outside the bounds and should be considered a blocker
	    public void CalculateSides() {
		    for (int x = 0; x < 6; ++x) {
			    Vector3 direction = (position + (CanSeeToDirection(x) * (x < 2 ? LevelSettings.Settings.CuboidDim.y : x < 4 ? LevelSettings.Settings.CuboidDim.x : LevelSettings.Settings.CuboidDim.z)));
			    Vector3 nextNode = MathHelper.RoundToNearest(direction, LevelSettings.Settings.CuboidDim);
			    VisibilityData data = Occlusion.GetData(nextNode);
			    sides.Add(data);
		    }
	    }

		/// <summary>
		/// Works in node coordinates, stepping one node per direction; an out-of-bounds neighbour
		/// is stored as null so the six indices stay aligned.
		/// </summary>
		public void CalculateSides(int x, int y, int z) {
			for (int i = 0; i < 6; ++i) {
				Vector3 direction = (new Vector3(x, y, z) + CanSeeToDirection(i));
                if (CheckBoundariesLG.NodeWithinShipBounds(direction)) {
        			VisibilityData data = Occlusion.GetData((int)direction.x, (int)direction.y, (int)direction.z);
        			sides.Add(data);
                } else {
                    sides.Add(null);
                }
			}
		}

	    public VisibilityData GetNodeSide(int _i) {
		    return sides[_i];
	    }

	    // Array in the form of: up, down, left, right, forward, back
	    private static bool[] trueBools = null;
	    /// <summary>
	    /// Without a node, every instance gets the same static all-true array, so writing into it
	    /// changes the result for every node-less cell.
	    /// </summary>
	    public bool[] canSeeUDLRFB {
		    get {
			    if (!ReferenceEquals(nodeData, null)) {
				    return nodeData.connectedNodesUDLRFB;
			    }
			    if (trueBools == null) {
				    trueBools = new bool[6];
				    for (int x = 0; x < 6; ++x) {
					    trueBools[x] = true;
				    }
			    }
			    return trueBools;
		    }
	    }

	    /// <summary>
	    /// Returns the index of the axis direction with the smallest angle to the input; ties keep
	    /// the lower index, e.g. (1, 0.2, 0) picks right, index 3.
	    /// </summary>
	    public static int RoundToID(Vector3 _dir) {
		    _dir.Normalize();
		    int rounded = -1;
		    float lastAngle = 0f;
		    for (int i = 0; i < 6; ++i) {
			    float angle = Vector3.Angle(_dir, CanSeeToDirection(i));
			    if (rounded == -1 || angle < lastAngle) {
				    rounded = i;
				    lastAngle = angle;
			    }
		    }
		    return rounded;
	    }

    }

}
