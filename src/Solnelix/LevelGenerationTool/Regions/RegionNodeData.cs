/*
 * Serializable nested lists form a 3D grid: each X entry holds Y lists, each Y holds Z cells, and
 * each cell stores an occupied flag and a list of region IDs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Regions
{
	[System.Serializable]
	public class RegionNodeDataX
	{
		[SerializeField] public List<RegionNodeDataY>  regionDataY;

		public RegionNodeDataX()
		{

		}
	}
	[System.Serializable]
	public class RegionNodeDataY
	{
		[SerializeField] public List<RegionNodeDataZ> regionDataZ;

		public RegionNodeDataY()
		{

		}
	}
	[System.Serializable]
	public class RegionNodeDataZ
	{
		/// <summary>
		/// A list, so one cell can carry several region IDs.
		/// </summary>
		[SerializeField] public List<int>	          regionID;
		[SerializeField] public	bool	                occupied;

		public RegionNodeDataZ()
		{

		}		
	}


}
