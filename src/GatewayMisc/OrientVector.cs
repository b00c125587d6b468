/*
 * Holds a pair of Orient values, A and B, that are set at construction and can be changed later
 * through the properties.
 */
namespace GatewayMisc
{
	using UnityEngine;
	/// <summary>
	/// This sets up a pair of Orients
	/// </summary>
	public sealed class OrientVector
	{
		private Orient orientA;
		private Orient orientB;
		public OrientVector(Orient orA, Orient orB)
		{
			orientA = orA;
			orientB = orB;
		}
		public Orient OrientA{	
			get{return orientA;}	
			set{orientA = value;}
		}
		public Orient OrientB{	
			get{return orientB;}	
			set{orientB= value;}
		}



	} // End of Class

} // End of Namespace
