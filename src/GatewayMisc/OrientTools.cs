/*
 * Turns an Orient into the matching unit axis vector.
 */
namespace GatewayMisc
{
	using UnityEngine;
	/// <summary>
	/// This class is used to convert Orient enums to Vectors
	/// </summary>
	public class OrientTools
	{
		public OrientTools()
		{
		}

		public static Vector3 OrientToVector(Orient orient)
		{
			// Any value outside the six listed cases gives Vector3.zero, which makes a cross
			// product with it zero as well.
			switch(orient){
				case Orient.PosX:
					return new Vector3(1,0,0);
				case Orient.NegX:
					return new Vector3(-1,0,0);
				case Orient.PosY:
					return new Vector3(0,1,0);
				case Orient.NegY:
					return new Vector3(0,-1,0);
				case Orient.PosZ:
					return new Vector3(0,0,1);
				case Orient.NegZ:
					return new Vector3(0,0,-1);
				default:
					return Vector3.zero;
			}
		}
	} // End of Class
} // End of Namespace
