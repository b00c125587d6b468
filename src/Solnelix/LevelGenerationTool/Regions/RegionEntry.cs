/*
 * Serializable record for one map region, holding an ID, name, colours, linked node positions and
 * a preview texture. The constructor makes the default colour half transparent. CreateTexture then
 * paints a square preview in that colour with a one-pixel black border.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Regions
{
	[Serializable]
	public class RegionEntry
	{
		[SerializeField]	public int                regionID;
		[SerializeField]	public string             regionName          = "New Region";
		[SerializeField]  public Texture2D          regionTexture;
		[SerializeField]	public Color              regionColour        = Color.red;
		[SerializeField]	public Color              oldRegionColour     = Color.white;
		[SerializeField]  public List<Vector3>      associatedNodes;
		[SerializeField]  public PrimaryRegionType  primaryRegion;

		
		/// <summary>
		/// Initializes a new instance of the <see cref="RegionEntry"/> class.
		/// /// This is a 'entry', not data itself. Data entries will contain a bunch of these entries
		/// </summary>
		public RegionEntry()
		{
			// Color is a struct, so this changes the field's own value and turns the default red
			// half transparent.
			this.regionColour.a						                  = 0.5f;
		}
		/// <summary>
		/// Creates the texture. Regen ot the texture every change.
		/// </summary>
		/// <param name="_size">The size.</param>
		public void CreateTexture( int _size)
		{
			for(int i = 0; i < _size; ++i)
			{
				for(int j =0; j < _size; ++j)
				{
					// The texture is created on the first pixel, so a size of zero or less leaves
					// it null, and an existing texture is reused at its current size.
					if (this.regionTexture		== null)
					{
						this.regionTexture		= new Texture2D(_size, _size, TextureFormat.ARGB32, false);
					}
					// For size 4, any pixel with i or j equal to 0 or 3 is black, and the inner
					// 2x2 take regionColour.
					if(i == 0 || j == 0 || i == _size - 1 || j == _size - 1)
					{
						this.regionTexture.SetPixel(i, j, Color.black);
						continue;
					}
					this.regionTexture.SetPixel(i, j, this.regionColour);
				}
			}
		}

	}
}
