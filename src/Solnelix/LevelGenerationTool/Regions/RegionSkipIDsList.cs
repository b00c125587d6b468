/*
 * Asset that stores region IDs to skip; the list starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Regions
{
	[System.Serializable]
	public sealed class RegionSkipIDsList : ScriptableObject	
	{
		public List<int> regionSkipIds = new List<int>();
	}
}
