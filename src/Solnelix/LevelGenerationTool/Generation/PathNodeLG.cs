/*
 * Holds one node of a corridor search: its grid position, the node it was reached from, a
 * magnitude that ConnectRoomsLG sets to a squared distance, the steps covered, an expansion flag
 * and the structure type. Every property is a plain get and set of its field.
 */
using UnityEngine;
using Solnelix.LevelGenerationTool.RoomBuilding;

namespace Solnelix.LevelGenerationTool.Generation
{
	public sealed class PathNodeLG
	{
		private Vector3 position;
		private PathNodeLG previousNode;
		private float magnitude;
		private int distanceCovered;
		private bool expanded;
		private RoomStructure pathType;

		#region Property Definition
		public Vector3 Position {
			get {
				return position;
			}
			set {
				position = value;
			}
		}

		public PathNodeLG PreviousNode {
			get {
				return previousNode;
			}
			set {
				previousNode = value;
			}
		} 

		public float Magnitude {
			get {
				return magnitude;
			}
			set {
				magnitude = value;
			}
		}

		public int DistanceCovered {
			get {
				return distanceCovered;
			}
			set {
				distanceCovered = value;
			}
		}

		public bool Expanded {
			get {
				return expanded;
			}
			set {
				expanded = value;
			}
		}

		public RoomStructure PathType {
			get {
				return pathType;
			}
			set {
				pathType = value;
			}
		}
		#endregion
	}
}
