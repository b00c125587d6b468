/*
 * Stores a lever's local position and rotation as plain Vector3 values that can be changed after
 * construction.
 */
namespace GatewayMisc
{
	using UnityEngine;

	/// <summary>
	/// LeverValues is a storage container for Local values of a lever on a corridor
	/// </summary>
	public sealed class LeverValues
	{
		Vector3 position;
		Vector3 rotation;
		public LeverValues(Vector3 _position, Vector3 _rotation)
		{
			position = _position;
			rotation = _rotation;
		}
		public Vector3 Position{
			get{return position;}
			set{position = value;}
		}
		public Vector3 Rotation{
			get{return rotation;}
			set{rotation= value;}
		}
	} // End of Class
} // End of Namespace
