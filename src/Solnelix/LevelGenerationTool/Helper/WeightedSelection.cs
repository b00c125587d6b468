/*
 * Picks one of its objects by weighted chance, lowering the chance of names picked more often than
 * the least-picked one, and keeps per-name counts across sessions in PlayerPrefs. Select loads the
 * saved text and parses it into counts for the configured names. Choose turns the counts into
 * chances, lets MathHelper adjust them and draw one, increments the winner's count, maps the name
 * to a GameObject by substring and saves. Counts are stored as one "name:count" line per name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Solnelix.LevelGenerationTool.Helper
{

	public class WeightedSelection : MonoBehaviour
	{
		public float stepAdjuster;
		public List< string > names;
		public List< GameObject > objects;
		/// <summary>
		/// With stepAdjuster at 0, this is how many picks ahead of the minimum a name must be for
		/// its chance to reach zero; relative counts above it reset all counts.
		/// </summary>
		public int maxInRow = 3;
		
		// For PlayerPrefs
		public string playerPrefIdentifier = "RoomCounts";
		
		// This is not serialized
		private Dictionary< string, int > counts = new Dictionary< string, int >();

		/// <summary>
		/// Selects an object.
		/// </summary>
		/// <returns>
		/// The chosen GameObject.
		/// </returns>
		public GameObject Select()
		{
			// Counts are reloaded from PlayerPrefs on every call, so Choose always works from the
			// saved state.
			GenerateCounts();
			return Choose();
		}
		
		/// <summary>
		/// Resets the chance system.
		/// </summary>
		[ContextMenu("ResetCounts")]
		public void ResetCounts()
		{
			// Saving the empty dictionary stores an empty string, which the next Parse turns into
			// zero for every name.
			counts.Clear();
			SaveCounts();
		}
		
		/// <summary>
		/// Generates the counts.
		/// </summary>
		private void GenerateCounts()
		{
			string input = LoadCounts();
			Parse( input );
		}
		
		/// <summary>
		/// Chooses a GameObject based a weighted system.
		/// </summary>
		/// <returns>
		/// The GameObject.
		/// </returns>
		private GameObject Choose()
		{
			// Work with a copy
			Dictionary< string, int > countsCopy = new Dictionary< string, int >();
			// Chance per key
			Dictionary< string, float > chances = new Dictionary< string, float >();
			// Used for passing to MathHelper.RandomSelection, maps the index to the key
			List< KeyValuePair< string, int > > choicePairs = new List< KeyValuePair< string, int > >();
			// Used for passing to MathHelper.RandomSelection
			List< float > chancesList = new List< float >();
			
			// Basic percentage list
			float basePerObj = 1f / names.Count;
			
			//========================================================================================
			// STEP CALCULATIONS #1 THROUGH #6
			float step = stepAdjuster + ( basePerObj / maxInRow );
			
			// Helping to ensure proper AdjustChances usage
			int minCount = int.MaxValue;
			// Counts are made relative to the least-picked name, so only the differences between
			// names affect chances.
			foreach( KeyValuePair< string, int > count in counts )
			{
				minCount = Mathf.Min( minCount, count.Value );
			}
			
			// Clamp all values to be a delta count away from the minimum count
			foreach( KeyValuePair< string, int > count in counts )
			{
				int toUse = Mathf.Clamp( 0, count.Value - minCount, maxInRow );
				
				// work off the clamped values
				countsCopy.Add( count.Key, toUse );
			}
			
			// Reset all the counts to try again
			bool reset = false;
			foreach( KeyValuePair< string, int > pair in countsCopy )
			{
				if( pair.Value > maxInRow) {
					reset = true;
					break;
				}
			}


			
			// Any name more than maxInRow picks ahead zeroes every count, in both the working copy
			// and the saved counts, so all names get equal chances on this draw.
			if( reset )
			{

				List< string > keys = new List< string >( countsCopy.Keys );
				for( int i = 0; i < keys.Count; i++ )
				{
					countsCopy[ keys[ i ] ] = 0;
				}
				
				keys = new List< string >( counts.Keys );
				for( int i = 0; i < keys.Count; i++ )
				{
					counts[ keys[ i ]  ] = 0;
				}
				
				Debug.Log( "RESET DUE TO BEING OVER THE MAX" );

			}
			
			//====================================================================
			// STEP CALCULATION #7
			bool counted = false;
			//====================================================================
			// FULL STEP CALULATION
			foreach( KeyValuePair< string, int > pair in countsCopy )
			{
				// Worked example: four names, maxInRow 3 and stepAdjuster 0 give a base of 0.25
				// and a step of about 0.083; a name one pick ahead gets about 0.167, and three
				// ahead about 0.
				float chance = Mathf.Clamp01( basePerObj - step*pair.Value );
				
				chances.Add( pair.Key, chance );
				
				if( chance > 0 ) counted = true;
				
				choicePairs.Add( pair ); // ensures that we have a mapping for the return value
				// Chances go to MathHelper as percentages, in the same order as choicePairs, so
				// the returned index maps back to the key.
				chancesList.Add(chance * 100);
			}
			
			string choice = string.Empty;
			int output;
			GameObject obj;
			if( counted )
			{
				// Handles everything
				chancesList = MathHelper.AdjustChances(chancesList);
				// Actually chooses by the percentage given
				output = MathHelper.RandomSelection(chancesList);
				// We map the output to the string
				KeyValuePair< string, int > outputKeyValuePair = choicePairs[ output ];
				// And then set the output string
				choice = outputKeyValuePair.Key;
				
				// Increment the main counter
				Debug.Log( "Inc: " + choice );
				// Only the saved counts are incremented; the relative working copy is discarded.
				counts[ choice ]++;
			}
			else
			{
				// Every chance is zero here, so the counts reset and choice stays empty; because
				// every string contains the empty string, NameToObject then returns the first
				// non-null object.
				List< string > keys = new List< string >( counts.Keys );
				for( int i = 0; i < keys.Count; i++ )
				{
					counts[ keys[ i ] ] = 0;
				}
			}
			
			// Convert the string to a GameObject
			obj = NameToObject( choice );
			
			// Serialize for next time
			SaveCounts();
			
			return obj;
		}
		
		/// <summary>
		/// Gets the GameObject based on the string name.
		/// </summary>
		/// <returns>
		/// The GameObject.
		/// </returns>
		/// <param name='_name'>
		/// The String name.
		/// </param>
		private GameObject NameToObject( string _name )
		{
			// iterate through all objects
			for( int i = 0; i < objects.Count; i++ )
			{
				// null check
				if( objects[ i ] != null )
				{
					// if the string contains it then return the object
					if( objects[ i ].name.Contains( _name ) )
					{
						// The substring match returns the first object whose name contains the
						// key, so list order matters when one name is part of another.
						return objects[ i ];
					}
				}
				else
				{
					// Null entries are removed from objects permanently, and the index is stepped
					// back so the next entry is not skipped.
					objects.RemoveAt( i );
					i--;
				}
			}
			
			Debug.LogWarning( "Object not found: " + _name );
			if( objects.Count > 0 )
			{
				// Without a match a random remaining object is returned; null is returned only
				// when the list is empty.
				return objects[ UnityEngine.Random.Range( 0, objects.Count ) ];
			}
			Debug.LogWarning( "No objects in list!" );
			return null;
		}
		
		/// <summary>
		/// Loads the counts from PlayerPrefs.
		/// </summary>
		/// <returns>
		/// The string version of the counts.
		/// </returns>
		private string LoadCounts()
		{
			if( PlayerPrefs.HasKey( playerPrefIdentifier ) )
			{
				return PlayerPrefs.GetString( playerPrefIdentifier );
			}
			
			return string.Empty;
		}
		
		/// <summary>
		/// Takes the string as input and parses it to the Dictionary.
		/// </summary>
		/// <param name='_input'>
		/// The input.
		/// </param>
		private void Parse( string _input )
		{
			counts.Clear();
			
			// Lines whose name is not in names, or whose count is not an integer, are skipped, and
			// the trailing empty line written by CountsToString is ignored.
			string[] lines = _input.Split('\n');
			
			for( int i = 0; i < lines.Length; i++ )
			{
				if( lines[i] != string.Empty )
				{
					string[] split = lines[i].Split(':');
					string name = split[0];
					
					if( names.Contains( name ) )
					{
						string count = split[1];
						int c = 0;
						
						if( int.TryParse( count, out c ) )
						{
							counts.Add( name, c );
						}
					}
				}
			}
			
			// Make sure we have every name in the dictionary
			for( int i = 0; i < names.Count; i++ )
			{
				// Names missing from the saved text, including newly added ones, start at zero.
				if( !counts.ContainsKey( names[ i ] ) )
				{
					counts.Add( names[ i ], 0 );
				}
			}
			
			Debug.Log( "Count data:\n" );
			foreach( KeyValuePair< string, int > pair in counts )
			{
				Debug.Log( pair.Key + " " + pair.Value );
			}
		}
		
		/// <summary>
		/// Serializes the counts.
		/// </summary>
		public void SaveCounts()
		{
			string countString = CountsToString();
			
			PlayerPrefs.SetString( playerPrefIdentifier, countString );
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Converts the counts Dictionary to a string.
		/// </summary>
		/// <returns>
		/// The string representation of counts.
		/// </returns>
		private string CountsToString()
		{
			string countsString = string.Empty;
			
			foreach( KeyValuePair< string, int > pair in counts )
			{
				countsString += pair.Key + ":" + pair.Value + '\n';
			}
			
			return countsString;
		}
	}
}
