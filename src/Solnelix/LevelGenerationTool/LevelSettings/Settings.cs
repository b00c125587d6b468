/*
 * Holds the shared constants for the ship grid and lazily created GUI label styles. Derived values
 * work out to HalfCuboidDim = (5,5,5) and ShipDim = (50*10, 7*10, 10*10) = (500,70,100). Static
 * readonly fields are initialised in the order they are written, so CuboidDim and ShipCubesCount
 * must stay above the fields computed from them. Each style property builds its GUIStyle on first
 * access and returns that same cached object afterwards, so changes made by a caller are seen by
 * every other caller.
 */
using UnityEngine;

namespace Solnelix.LevelGenerationTool.LevelSettings
{
	/// <summary>
	/// Settings.
	/// </summary>
	public sealed class Settings
	{
		/// <summary>
		/// The total number of stairwells that spawn.
		/// </summary>
		public const int TotalStairwells = 10;

		/// <summary>
		/// The side length of the faces of the box used in proculgen.
		/// </summary>
		public static readonly Vector3 CuboidDim = new Vector3(10.0f, 10.0f, 10.0f);

		/// <summary>
		/// Half of the side length of the faces of the box used in proculgen.
		/// </summary>
		public static readonly Vector3 HalfCuboidDim = CuboidDim * 0.5f;

		/// <summary>
		/// Counts that determine how many boxes appear along each axis for the ship
		/// structure.
		/// </summary>
		public static readonly Vector3 ShipCubesCount = new Vector3(50.0f, 7.0f, 10.0f);

		/// <summary>
		/// The dimensions of the cuboid that encapsulates the whole ship.
		/// </summary>
		public static readonly Vector3 ShipDim = new Vector3(ShipCubesCount.x * CuboidDim.x, ShipCubesCount.y * CuboidDim.y, ShipCubesCount.z * CuboidDim.z); 

		/// <summary>
		/// Position of the bottom-left-most boundary wall in the ship bounding box.
		/// </summary>
		public static readonly Vector3 ShipPos = new Vector3(100.0f, 0.0f, 100.0f);

		// Gui
		private static GUIStyle boldStyle;

		/// <summary>
		/// Each style field is null until its property is first read.
		/// </summary>
		private static GUIStyle normalStyle;

		private static GUIStyle centredNormalStyle;

		private static GUIStyle italicStyle;

		/// <summary>
		/// Gets the style for drawing bold GUI labels.
		/// </summary>
		/// <value>The bold style.</value>
		public static GUIStyle BoldStyle
		{
			get
			{
				if (Settings.boldStyle == null)
				{
					Settings.boldStyle = new GUIStyle();
					Settings.boldStyle.fontStyle = FontStyle.Bold;
					Settings.boldStyle.normal.textColor = Color.black;
				}

				return Settings.boldStyle;
			}
		}

		public static GUIStyle NormalStyle
		{
			get
			{
				if (Settings.normalStyle == null)
				{
					Settings.normalStyle = new GUIStyle();
					Settings.normalStyle.fontStyle = FontStyle.Normal;
					Settings.normalStyle.normal.textColor = Color.black;
				}

				return Settings.normalStyle;
			}
		}

		public static GUIStyle CentredNormalStyle
		{
			get
			{
				if (Settings.centredNormalStyle == null)
				{
					Settings.centredNormalStyle = new GUIStyle();
					Settings.centredNormalStyle.fontStyle = FontStyle.Normal;
					Settings.centredNormalStyle.normal.textColor = Color.black;
					// Same as NormalStyle, except that text is anchored to the top centre.
					Settings.centredNormalStyle.alignment = TextAnchor.UpperCenter;
				}

				return Settings.centredNormalStyle;
			}
		}

		/// <summary>
		/// Gets the style for drawing italicized GUI labels.
		/// </summary>
		/// <value>The italic style.</value>
		public static GUIStyle ItalicStyle
		{
			get
			{
				if (Settings.italicStyle == null)
				{
					Settings.italicStyle = new GUIStyle();
					Settings.italicStyle.fontStyle = FontStyle.Italic;
					// Light grey at 0.8 alpha, unlike the black text of the other styles.
					Settings.italicStyle.normal.textColor = new Color(0.8f, 0.8f, 0.8f, 0.8f);
				}

				return Settings.italicStyle;
			}
		}
	}
}
