/*
 * One layer's room GameObjects, serializable so Unity can show and store it.
 */
namespace GatewayMisc
{
	using System.Collections.Generic;
	using UnityEngine;

	[System.Serializable]
	public class List2D
	{
		public List<GameObject> roomObject = new List<GameObject>();
	}
} // End of NameSpace
