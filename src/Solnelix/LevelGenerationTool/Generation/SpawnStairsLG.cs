/*
 * Builds a fixed number of stair shafts inside the stairs region, then checks routes between them.
 * Stair prefabs are sorted by StairsType. For each stairwell a bottom is placed freely, middles
 * are stacked in the same column while the stairs region continues two nodes up, and a top caps
 * the shaft at the height kept in stairCounter. The first stairwells entries of rooms are the
 * bottoms, and the middle and top phases read rooms[i] to copy that bottom's column, rotation and
 * primary node, so every bottom must succeed before anything else is built. Route checks then ask
 * ConnectRoomsLG for paths and only log failures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Solnelix.LevelGenerationTool;
using Solnelix.LevelGenerationTool.Regions;
using Solnelix.LevelGenerationTool.RoomBuilding;
using Solnelix.LevelGenerationTool.LevelSettings;
using Solnelix.LevelGenerationTool.Generation;

namespace Solnelix.LevelGenerationTool.Generation
{
	public sealed class SpawnStairsLG : MonoBehaviour {
		public static void SpawnStairStack( List< Room > _rooms, List< Room > _stairs, GameObject _roomsParent )
		{
			List< Room > rooms = _rooms;
			List< Room > stairs = _stairs;
			List< Room > bottoms = new List< Room >();
			List< Room > middles = new List< Room >();
			List< Room > tops = new List< Room >();
			List< Room > noExitMiddles = new List< Room >();
			
			bool success = false;
			
			Room toSpawn = null;
			Room spawned = null;
			
			int choice = 0;
			// Ten shafts are always attempted; stairCounter holds, per shaft, the height where its
			// top is placed.
			int stairwells = Settings.TotalStairwells; 
			// used to run through the stair spawning
			int[] stairCounter = new int[ stairwells ];
			int stairShaftCounter = 0;
			// stairShaftCounter counts failed bottom placements across all shafts and is not reset
			// between them; a bottom prefab is dropped each time that total reaches a multiple of
			// maxAttempts.
			int maxAttempts = 10;
			for( int i = 0; i < stairwells; i++ ) {
				stairCounter[ i ] = 0;
			}
			
			bool routesComplete = false;
			
			Debug.LogWarning("stair room count: " + stairs.Count );
			
			// Sorts prefabs into the four lists by StairsType; any other type is ignored.
			for( int i = 0; i < stairs.Count; i++ ) {
				
				if( stairs[ i ].StairsType == StairStructure.Bottom ) {
					bottoms.Add( stairs[ i ] );
				}
				if( stairs[ i ].StairsType == StairStructure.Middle ) {
					middles.Add( stairs[ i ] );
				}
				if( stairs[i].StairsType == StairStructure.Top ) {
					tops.Add( stairs[ i ] );
				}
				//Noexit
				if( stairs[i].StairsType == StairStructure.NoExitMiddle ) {
					noExitMiddles.Add( stairs[ i ] );
				}
			}
			
			// ensures the lists are in order
			bottoms = bottoms.OrderBy( x => x.name ).ToList();
			// Sorting by name keeps index order stable for the same prefab set; noExitMiddles
			// keeps its input order.
			middles = middles.OrderBy( y => y.name ).ToList();
			tops = tops.OrderBy( z => z.name ).ToList();
			
			// Working copies that shrink as placements fail, rebuilt from the full lists for each
			// shaft or height.
			List< Room > possibleBottoms = new List< Room >();
			List< Room > possibleMiddles = new List< Room >();
			List< Room > possibleTops = new List< Room >();
			List< Room > possibleNoExitMiddles = new List< Room >();
			
			int stairRegion = RegionManager.Instance.StairsRegionID;
			
			// at least 1 bottom is required
			if( bottoms.Count == 0 ) {
				Debug.LogWarning( "No bottom stairwells included. These are necessary and used as the foundations of the level." );
				return;
			}
			
			// at least 2 stair shafts are required for correct functionality
			// first will be the bottom floor
			// second will reside in the test lab
			if( stairwells < 2 ) {
				Debug.LogWarning( "More stairwells are needed to begin generating the level. 2 minimum." );
				return;
			}
			
			// The outer loop gives up after 21 passes.
			int generationAttempts = 0;
			
			// generate and connect the stair bundles
			while( !routesComplete ) {

				// out of bounds prevention check
				if( generationAttempts > 20 ) {
					Debug.LogError( "Unable to position/connect stairwells. Check your regions." );
					return;
				}

				// destroy any previously generated rooms
				for( int i = rooms.Count - 1; i >= 0; i-- ) {
					PositionRoomLG.UnoccupyNodes( rooms[ rooms.Count - 1 ] );
					LevelGeneration.Instance.SendMessage( "DeleteRoom", rooms[ rooms.Count - 1 ] );
				}

				// generate bottom stairs and attach stair bundles
				for( int i = 0; i < stairwells; i++ ) {

					// create a copy of the possible options
					possibleBottoms = new List< Room >();
					
					// A fresh copy per shaft, so a prefab removed after failing for one shaft is
					// still offered to the next.
					for( int j = 0; j < bottoms.Count; j++ ) {
						possibleBottoms.Add( bottoms[ j ] );
					}
					
					// spawn the first stairway
					success = false;
					while( !success ) {
						
						// choose a valid bottom room
						choice = UnityEngine.Random.Range( 0, possibleBottoms.Count );
						
						// bottom stairs guarentee building the level structure
						rooms.Add( Instantiate( possibleBottoms[ choice ] ) );
						spawned = rooms[ rooms.Count - 1 ];
						spawned.name = spawned.name.Substring( 0, spawned.name.Length - 7 ) + " (" + i + ")";
						// PositionRoom finds the real spot, given -1 for all six placement
						// arguments, whereas middles and tops pass the bottom's height, column,
						// rotation and primary node.
						spawned.transform.position = Vector3.zero;
						spawned.transform.parent = _roomsParent.transform;
						
						// setup the structure for a region and position rooms
						spawned.RegionNode = Vector2.zero;
						spawned.RandomRegion();
						
						// ensure stairs default to their regiosn first
						PositionRoomLG.PositionRoom( spawned, -1, -1, -1, -1, -1, -1 );
						
						// null is checked in PositionSpecialRoom and spawned sets to null
						// when the attempt fails, PositionSpecialRoom will repeat till success
						if( spawned != null ) {

							// Reached only while spawned compares unequal to null; spawned itself
							// is not reassigned, and Unity's comparison treats a destroyed object
							// as null. The top height of each shaft starts one above its bottom,
							// e.g. a bottom at y = 2 gives 3.
							stairCounter[ i ] = (int) spawned.RegionNode.y + 1; // starting range							
							
							// run through all doors and adjust them as needed in realtion to the children of the container
							for( int j = 0; j < spawned.roomDoorData.Count; j++ ) {
								RoomAppendageData.ConvertAppendageToRegionSpace( spawned, spawned.roomDoorData[ j ] );
							}
							
							// Runs after every door has been converted to region space.
							Room.HandleAppendageData( spawned ); // completes room appendage adjustments
							Debug.LogWarning( "Placement succeded after " + stairShaftCounter + " failed attempts" );
							
							// exits the while loop
							success = true;
							break;
						}
						else {
							stairShaftCounter++;
							Debug.LogWarning( "Placement failed " + stairShaftCounter + " times" );
							if( stairShaftCounter % maxAttempts == 0 ) {
								possibleBottoms.RemoveAt( choice );
							}
							
							// if all possibilities fail then exit undecoratedly
							if( possibleBottoms.Count == 0 ) {
								success = true;
								Debug.LogWarning( "Could not fit all bottom stairs into the Stairs region. " );
							}
						}
					}
				}

				// All shafts have a bottom, so the outer loop will not repeat; otherwise the else
				// branch below returns, so only one pass reaches the later phases.
				if( rooms.Count == stairwells ) {
					routesComplete = true;
				}
				
				// generate middle stairs
				if( rooms.Count == stairwells ) {
					// For each shaft, secondHeight starts one above its bottom, and a middle is
					// placed at that height only while the node one higher is still in the stairs
					// region, which leaves space for the top. Example: a bottom at y = 0 with the
					// stairs region up to y = 4 checks 2, 3 and 4 for heights 1, 2 and 3, then
					// stops at 4.
					for( int i = 0; i < stairwells; i++ ) {

						// looks above the newly spawned rooms till it finds an empty space
						// this will be where middle stairs will go
						int secondHeight = (int)rooms[i].RegionNode.y + 1; // starting range

						// ensures that the top type stair still registers as being in the stair region
						while( RegionManager.Instance.CheckNodeForRegion( 
							new Vector3( rooms[ i ].RegionNode.x,// checks the new building spot for free space
							             secondHeight + 1,
							             rooms[ i ].RegionNode.z ), stairRegion, -1 ) ) {

							possibleMiddles = new List< Room >();
							possibleNoExitMiddles = new List<Room>();
							
							for( int j = 0; j < middles.Count; j++ ) {
								possibleMiddles.Add( middles[ j ] );
							}
							for( int h = 0; h < noExitMiddles.Count; h++ ) {
								possibleNoExitMiddles.Add( noExitMiddles[ h ] );
							}
							
							// no middle stairs to build with
							if( possibleMiddles.Count == 0 ) {
								// Without regular middles the shaft gets no middles at this height
								// and the stack stops.
								break;
							}
							
							success = false;
							while( !success ) {
								
								if( possibleMiddles.Count == 0 && possibleNoExitMiddles.Count == 0) {
									break;
								}
															
								// Set before every attempt, so the top goes one above the last
								// middle placed, e.g. 4 after a middle at 3; when none fits, it is
								// set back to the failed height below.
								stairCounter[ i ] = secondHeight + 1;
								// choose a valid middle room

								// Once every regular middle has failed, only no-exit middles are drawn.
								if( possibleMiddles.Count > 0 && ( UnityEngine.Random.Range( 0, 100 ) <= 50 || possibleNoExitMiddles.Count == 0 ) ) {
									choice = UnityEngine.Random.Range( 0, possibleMiddles.Count );
									toSpawn = possibleMiddles[ choice ];
									rooms.Add( Instantiate( toSpawn ) );
								}

								else {
									choice = UnityEngine.Random.Range( 0, possibleNoExitMiddles.Count );
									toSpawn = possibleNoExitMiddles[ choice ];
									rooms.Add( Instantiate( toSpawn ) );
								}
								
								spawned = rooms[ rooms.Count - 1 ];
								// The name suffix is secondHeight times (shaft index plus one),
								// e.g. height 3 at shaft index 1 gives 6, so suffixes can repeat
								// across shafts.
								spawned.name = spawned.name.Substring( 0, spawned.name.Length - 7 ) + " (" + secondHeight * ( i + 1 ) + ")";
								spawned.transform.position = Vector3.zero;
								spawned.transform.parent = _roomsParent.transform;
								
								// setup the structure for a region and position rooms
								// this happens inside a loop where the stair placement, if none or fails
								// clear off increment of secondHeight and attempt placement of stairs
								spawned.RegionNode = new Vector3( 
								                                 rooms[ i ].RegionNode.x,
								                                 secondHeight,
								                                 rooms[ i ].RegionNode.z);
								spawned.RandomRegion();
								
								// ensure stairs default to their regiosn first
								PositionRoomLG.PositionRoom( spawned, secondHeight, 
								                            (int)rooms[ i ].RegionNode.x,
								                            (int)rooms[ i ].RegionNode.z,
								                            rooms[ i ].rotationQuadrant,
								                            (int)rooms[ i ].PrimaryRoomNode.x,
								                            (int)rooms[ i ].PrimaryRoomNode.z);
								
								// null is checked in PositionSpecialRoom and spawned sets to null
								// when the attempt fails, PositionSpecialRoom will repeat till success
								if( spawned != null ) {
									
									// run through all doors and adjust them as needed in realtion to the children of the container
									for( int j = 0; j < spawned.roomDoorData.Count; j++ ) {
										RoomAppendageData.ConvertAppendageToRegionSpace( spawned, spawned.roomDoorData[ j ] );
									}
									
									Room.HandleAppendageData( spawned ); // completes room appendage adjustments
									
									// exits the while loop
									success = true;

									// After a placed middle of either kind the shaft moves up one storey.
									secondHeight++;
									
									break;
								}
								// removes unsucessful attempts of stair placement and retries
								else {
									// The prefab just tried is removed from its list before retrying.
									possibleMiddles.Remove( toSpawn );
									possibleNoExitMiddles.Remove( toSpawn );
								}
							}

							// No middle fits at this height, so the stack stops and the top is
							// tried right above the last middle.
							if( !success ) {
								stairCounter[ i ] = secondHeight;
								break;
							}
						}
					}
				}
				else {
					// Fewer bottoms than shafts ends generation here, before any middles or tops
					// are built.
					Debug.LogWarning( "Failed to spawn enough bottom stairs to equal total stairwells. Check regions." );
					return;
				}
				
				// spawn the upper section and depend on the middle shaft checker to
				// ensure everything is correctly based
				for( int i = 0; i < stairwells; i++ ) {
					
					// create a copy of the possible options
					possibleTops = new List< Room >();
					
					for( int j = 0; j < tops.Count; j++ ) {
						possibleTops.Add( tops[ j ] );
					}
					
					// spawn the first stairway
					success = false;
					
					// must spawn directly off of the topmost spawned shaft
					if( RegionManager.Instance.CheckNodeForRegion( 
						new Vector3( rooms[ i ].RegionNode.x, stairCounter[ i ] -1, rooms[ i ].RegionNode.z ),
						stairRegion, -1 ) ) {
						
						// A top is attempted only when the node below stairCounter[i] in the
						// shaft's column is still in the stairs region.
						while( !success ) {

							// ensures that there will be an exit
							if( possibleTops.Count == 0 ) {
								// No top prefab left means this shaft gets no top.
								break;
							}


							// choose a valid top room
							choice = UnityEngine.Random.Range( 0, possibleTops.Count );

							// Placed in the bottom's column at height stairCounter[i] and given
							// the bottom's rotation and primary node.
							rooms.Add( Instantiate( possibleTops[ choice ] ) );
							spawned = rooms[ rooms.Count - 1 ];
							spawned.name = spawned.name.Substring( 0, spawned.name.Length - 7 ) + " (" + i + ")";
							spawned.transform.position = Vector3.zero;
							spawned.transform.parent = _roomsParent.transform;
							
							// setup the structure for a region and position rooms
							spawned.RegionNode = new Vector3( 
							                                 rooms[ i ].RegionNode.x,
							                                 stairCounter[ i ],
							                                 rooms[ i ].RegionNode.z);

							spawned.RandomRegion();

							PositionRoomLG.PositionRoom( spawned, stairCounter[ i ], 
							                            (int)rooms[ i ].RegionNode.x,
							                            (int)rooms[ i ].RegionNode.z,
							                            rooms[ i ].rotationQuadrant,
							                            (int)rooms[ i ].PrimaryRoomNode.x,
							                            (int)rooms[ i ].PrimaryRoomNode.z);
							
							// null is checked in PositionSpecialRoom and spawned sets to null
							// when the attempt fails, PositionSpecialRoom will repeat till success
							if( spawned != null ) {
								
								// run through all doors and adjust them as needed in realtion to the children of the container
								for( int j = 0; j < spawned.roomDoorData.Count; j++ ) {
									RoomAppendageData.ConvertAppendageToRegionSpace( spawned, spawned.roomDoorData[ j ] );
								}
								
								Room.HandleAppendageData( spawned ); // completes room appendage adjustments
								
								// exits the while loop
								success = true;

								// ensures at least one "stair" exists within the level
								bool topLevel = false;

								for( int h = 0; h < tops.Count; h++ ) {
									if( tops[ h ] == possibleTops[ choice ] )
									{
										topLevel = true;
										break;
									}
								}

								if(topLevel)
									break;
							}
							// removes unsucessful attempts of stair placement and retries
							else {
								// A failed top is removed and another is tried; when the list
								// empties, success is set below and the shaft is left without a
								// top.
								possibleTops.RemoveAt( choice );
							}
							
							// if all possibilities fail then exit undecoratedly
							if( possibleTops.Count == 0 ) {
								success = true;
							}
						}
					}
				}
				
				// checks the first room of each stairwell group against
				// the other rooms on the same floor for possible routes
				bool testedRoute = true; // neccessary for less processing
				// Steps by stairwells, so with ten shafts it checks rooms 0, 10, 20 and so on
				// against every other room on the same RoomFloor.
				for( int i = 0; i < rooms.Count; i += stairwells ) {
					testedRoute = true;
					
					for( int j = 0; j < rooms.Count; j++ ) {
						// testedRoute is reset for each room i but not for each partner j, so once
						// one unconnected door is found, every later same-floor partner is also
						// path-checked.
						if( rooms[ i ] != rooms[ j ] && rooms[ i ].RoomFloor == rooms[ j ].RoomFloor ) {
							
							// checks if all doors satisfied
							for( int k = 0; k < rooms[ i ].roomDoorData.Count; k++ ) {
								if( !rooms[ i ].roomDoorData[ k ].connected ) {
									testedRoute = false;
								}
							}
							
							if( !testedRoute ) {
								// A failed path is only logged, and only when DebugMessages is on;
								// it does not trigger another generation pass.
								if( !ConnectRoomsLG.PathBetween2Rooms( rooms[ i ], rooms[ j ], null, null ) ) {
									if( LevelGeneration.Instance.DebugMessages ) {
										Debug.Log( "Failed paths: Stairs, Room to Room. Room 1: " + rooms[ i ].name + " Room 2: " + rooms[ j ].name );
									}
								}
							}
						}
					}
				}
				
				// redundant system to check total room counts for connections
				// resource wasteful and not ideal
				for( int i = 0; i < rooms.Count; i++ ) {
					
					// Second pass over every room: for each door with no path to a corridor, it
					// tries paths to same-floor rooms once any of them shows an unconnected door.
					testedRoute = true;
					
					// route connections must be verified based on corridor paths
					// the good news is corridors only exist thoughout the level
					// and there should never exist a straight shot between stairs
					// sections of the level which are meant to remain "linear",
					// (ex the entire upper level of medical which uses only the stair
					// section to progress), other levels which currently only 
					// have one stair section (Test lab and engine) are not affected
					for( int j = 0; j < rooms[ i ].roomDoorData.Count; j++ ) {
						
						// function to determine path between room and corridor
						if( !ConnectRoomsLG.PathBetweenRoomCorridor( rooms[ i ], rooms[ i ].roomDoorData[ j ], false ) ) {
							for( int k = 0; k < rooms.Count; k++ ) {
								if( rooms[ i ] != rooms[ k ] && rooms[ i ].RoomFloor == rooms[ k ].RoomFloor ) {
									for( int h = 0; h < rooms[ k ].roomDoorData.Count; h++ ) {
										if( !rooms[ k ].roomDoorData[ h ].connected ) {
											testedRoute = false;
										}
									}
									
									if( !testedRoute ) {
										if( !ConnectRoomsLG.PathBetween2Rooms( rooms[ i ], rooms[ k ], null, null ) ) {
											if( LevelGeneration.Instance.DebugMessages ) {
												Debug.Log( "Failed paths: Stairs, Room to Room. Room 1: " + rooms[ i ].name + " Room 2: " + rooms[ k ].name );
											}
										}
									}
								}
							}
						}
					}
				}
				
				// Counted only after the route checks; the loop condition was already settled by
				// the bottom count.
				generationAttempts++;
			}
		}
	}
}
