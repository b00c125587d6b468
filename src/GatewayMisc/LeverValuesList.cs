/*
 * Holds lever placements for straight, T-junction and corner corridors in static lists that the
 * static constructor fills once. Every instance therefore hands out the same list objects.
 */
namespace GatewayMisc
{
	using System.Collections.Generic;
	using UnityEngine;
	/// <summary>
	/// LeverValuesList holds the Local lever values for each corridor type
	/// </summary>
	public sealed class LeverValuesList
	{
		private static List<LeverValues> straightCorridorLevers;
		private static List<LeverValues> t_JunctionCorridorLevers;
		private static List<LeverValues> cornerCorridorLevers;

		static LeverValuesList(){
			// Straight Corridor Configuration
			straightCorridorLevers = new List<LeverValues>();
			// Straight corridors get four levers at x 1 or 9 and y 1 or 9, all at z 5, each with
			// its own rotation.
			straightCorridorLevers.Add(new LeverValues(new Vector3(1, 1, 5), new Vector3(0, 0, 0)));
			straightCorridorLevers.Add(new LeverValues(new Vector3(9, 1, 5), new Vector3(0, 180, 0)));
			straightCorridorLevers.Add(new LeverValues(new Vector3(1, 9, 5), new Vector3(180, 0, 0)));
			straightCorridorLevers.Add(new LeverValues(new Vector3(9, 9, 5), new Vector3(0, 0, 180)));

			t_JunctionCorridorLevers = new List<LeverValues>();
			t_JunctionCorridorLevers.Add(new LeverValues(new Vector3(5, 1, 9), new Vector3(0, 90, 0)));
			t_JunctionCorridorLevers.Add(new LeverValues(new Vector3(5, 9, 9), new Vector3(180, 90, 0)));

			cornerCorridorLevers = new List<LeverValues>();
			// CORNER CORRIDOR CONFIGURATION
			cornerCorridorLevers.Add(new LeverValues(new Vector3(9, 5, 9), new Vector3(-90, 90, 0)));

		}

		public List<LeverValues> StraightCorridorLevers{
			// Returns the shared static list itself, so any change a caller makes is seen by every
			// instance.
			get{return straightCorridorLevers;}

		}

		public List<LeverValues> T_JunctionCorridorLevers{
			get{return t_JunctionCorridorLevers;}
		}
		public List<LeverValues> CornerCorridorLevers{
			get{return cornerCorridorLevers;}
		}

	} // End of Class

} // End of Namespace
