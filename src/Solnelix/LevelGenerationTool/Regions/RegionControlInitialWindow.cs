/*
 * Component that only stores an inspector flag, resetShipRegions, which defaults to true.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.Regions
{
	public sealed class RegionControlInitialWindow : MonoBehaviour
	{
		[SerializeField] private bool resetShipRegions		= true;
	}
}
