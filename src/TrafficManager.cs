using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps every TrafficAI in a grid of tiles over the world bounds. Each frame, only tiles around
/// the camera look point get full updates. AIs elsewhere are reset and deactivated a few tiles per
/// frame.
/// </summary>
public class TrafficManager : MonoBehaviour
{
	// Types of driving on the road...
	public enum EDriveSide
	{
		k_eRightHandDrive,
		k_eLeftHandDrive
	};
	
	//AI runtime world "tiling" system, to optimise position updates
	[System.Serializable]
	private class TrafficTile
	{
		public	TrafficTile()
		{
			m_lTrafficAIs = new List<TrafficAI>();
		}
		
		public void Add( TrafficAI trafficAI )
		{
			m_lTrafficAIs.Add( trafficAI );
		}
		
		public	void Remove( TrafficAI trafficAI )
		{
			m_lTrafficAIs.Remove( trafficAI );
		}

		public List<TrafficAI>	m_lTrafficAIs;
	};
	
	// Definition of the ways for computer fake vehicles to spawn in...
	public enum ETrafficGenStyle
	{
		// Basic version: Traffic is generated along a road section, with a random proportion of
		// each traffic generator type
		k_eDefault,
			
		// Even version: Traffic is generated along a road section, but in an even split between
		// each of the traffic generator types
		k_eEven,
		
		// Positive Wait Queue: Create a queue of cars from the end of a section back towards the
		// positive (forwards) direction of the road section. When a vehicle moves into the road
		// section, fill the end with more.
		k_ePositiveQueue,
		
		// Negative Wait Queue: As in Positive Wait Queue, but queue in negative (backwards) direction
		k_eNegativeQueue,

		// None: a road section with this style uses the manager's style
		k_eNone
	};
	
	static private TrafficManager g_instance = null;
	static public TrafficManager Get
	{
		get
		{
			return g_instance;
		}
	}
	
	public EDriveSide			m_eDriveSide;

	// Whether to bake out the waypoint array at runtime or whether to depend on data already being present. Disable if want runtime to take less space but take extra a long time to prebake the data
	public bool					m_bRunTimeBakeRoads				= true;
	
	// AI runtime world "tiling" system, to optimise position updates
	public float				m_fTileSizeX					= 100.0f;
	public float				m_fTileSizeZ					= 100.0f;
	private RoadAISection[]		m_allRoadAISections;
	private	RoadAIJunction[]	m_allRoadAIJunctions;
	private	TrafficAI[]			m_allTrafficAI;
	private	Bounds				m_worldBounds;
	private Vector3				m_worldBoundsMin;
	private TrafficTile[]		m_tileArray;
	private int					m_nTileArraySizeX;
	private int					m_nTileArraySizeZ;
	private int					m_nCurrentTileResetX			= 0;
	private int					m_nCurrentTileResetZ			= 0;
	public float				m_fTrafficUpdateCameraRange		= 120.0f;						// Range of runtime updates
	public int					m_nMaxResetsPerFrame			= 16;
	private List<TrafficAI>		m_lPendingRemoveList;
	
	public GameObject[] 		m_oTrafficGenPrefabs;
	public float				m_fTrafficLightWaitTime			= 3.0f;

	public string				m_sTrafficGenFolderName			= "Auto_Traffic";
	public int					m_nTrafficGenDensity			= 4;	// Time taken to spawn each vehicle, as a multiple of spawn position length
	public ETrafficGenStyle		m_eTrafficGenStyle				= ETrafficGenStyle.k_eEven;
	
	void Awake()
	{
		// The first instance becomes Get. A later instance only logs and still runs the rest of
		// Awake.
		if( !g_instance )
		{
			g_instance = this;
		}
		else
		{
			Debug.Log("ERROR: More than one TrafficManager instance is not allowed.");
		}
	
		foreach( Renderer child in FindObjectsOfType( typeof(Renderer) ) )
		{
			// m_worldBounds starts as a zero-size box at the origin, so the origin always lies
			// inside the grid.
			m_worldBounds.Encapsulate( child.bounds );
		}

		m_worldBoundsMin = m_worldBounds.min;

		// The +1 covers the partial tile at the far edge: a world 250 wide with tiles of 100 gives
		// 3 columns.
		m_nTileArraySizeX = (int)(Mathf.Abs( m_worldBounds.size.x ) / m_fTileSizeX) + 1;
		m_nTileArraySizeZ = (int)(Mathf.Abs( m_worldBounds.size.z ) / m_fTileSizeZ) + 1;
		m_tileArray = new TrafficTile[ m_nTileArraySizeX * m_nTileArraySizeZ ];
		for( int index = 0; index < m_nTileArraySizeX * m_nTileArraySizeZ; index++ )
		{
			m_tileArray[ index ] = new TrafficTile();
		}

		m_lPendingRemoveList = new List<TrafficAI>();

		m_allRoadAISections	= FindObjectsOfType(typeof(RoadAISection)) as RoadAISection[];
		m_allRoadAIJunctions	= FindObjectsOfType(typeof(RoadAIJunction)) as RoadAIJunction[];
		m_allTrafficAI		= FindObjectsOfType(typeof(TrafficAI)) as TrafficAI[];
		
		foreach (TrafficAI trafficAI in m_allTrafficAI)
		{
			TileTrafficAI( trafficAI );
		}
	}
	
	void Start ()
	{
		// Start set enable, so we can SetActiveRecursively(false)
		foreach( TrafficAI trafficAI in m_allTrafficAI )
		{
			trafficAI.Start();
			
			trafficAI.gameObject.SetActiveRecursively( false );
		}
	}

	/// <summary>
	/// Moves an AI into the tile for its current position; an nOldArrayIndex of -1 means it is in
	/// no tile yet. Removal from the old tile is queued unless bRemoveImmediate is set, because
	/// callers are iterating that tile's list and a List cannot change inside foreach.
	/// </summary>
	void	TileTrafficAI( TrafficAI trafficAI, int nOldArrayIndex = -1, bool bRemoveImmediate = false )
	{
		// Positions outside the bounds are clamped into the edge tiles.
		int		nArrayIndexX = Mathf.Clamp( (int)((trafficAI.transform.position.x - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX-1 );
		int		nArrayIndexZ = Mathf.Clamp( (int)((trafficAI.transform.position.z - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ-1 );
		// Tiles are stored X-major (index = x * m_nTileArraySizeZ + z), and Update uses the same
		// formula.
		int		nArrayIndex = nArrayIndexX * m_nTileArraySizeZ + nArrayIndexZ;
		
		if( nOldArrayIndex != nArrayIndex )
		{
			if( nOldArrayIndex >= 0 && nOldArrayIndex < m_nTileArraySizeX * m_nTileArraySizeZ )
			{
				if( bRemoveImmediate )
				{
					m_tileArray[ nOldArrayIndex ].Remove( trafficAI );
				}
				else
				{
					m_lPendingRemoveList.Add( trafficAI );
				}
			}
			
			if( nArrayIndex >= 0 && nArrayIndex < m_nTileArraySizeX * m_nTileArraySizeZ )
			{
				m_tileArray[ nArrayIndex ].Add( trafficAI );
			}
		}
	}
	
	/// <summary>
	/// Every queued removal comes from the tile just iterated. Call this once per tile, straight
	/// after its loop.
	/// </summary>
	void	TileRemovePendingList( int nArrayIndex )
	{
		foreach( TrafficAI trafficAI in m_lPendingRemoveList )
		{
			m_tileArray[ nArrayIndex ].Remove( trafficAI );
		}
		
		m_lPendingRemoveList.Clear();
	}

	void	OnDestroy()
	{
		g_instance = null;
	}
	
	/*---------------------------------------*/
	private void Update ()
	{
		int	nResetsThisFrame = 0;
		
		// The tile window spans the look point plus or minus half the range on X and Z (60 for a
		// range of 120), clamped to the grid. AIs in those tiles are then tested against the full
		// range as a radius.
		Vector3	CameraLookPoint = LevelManager.Get.GetCameraLookPoint();

		// Find which Tiles we are now within
		float	fTileMinX = CameraLookPoint.x - m_fTrafficUpdateCameraRange * 0.5f;
		float	fTileMinZ = CameraLookPoint.z - m_fTrafficUpdateCameraRange * 0.5f;
		
		float	fTileMaxX = CameraLookPoint.x + m_fTrafficUpdateCameraRange * 0.5f;
		float	fTileMaxZ = CameraLookPoint.z + m_fTrafficUpdateCameraRange * 0.5f;

		int		nNewArrayIndexMinX = Mathf.Clamp( (int)((fTileMinX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX-1 );
		int		nNewArrayIndexMinZ = Mathf.Clamp( (int)((fTileMinZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ-1 );

		int		nNewArrayIndexMaxX = Mathf.Clamp( (int)((fTileMaxX - m_worldBoundsMin.x) / m_fTileSizeX), 0, m_nTileArraySizeX-1 );
		int		nNewArrayIndexMaxZ = Mathf.Clamp( (int)((fTileMaxZ - m_worldBoundsMin.z) / m_fTileSizeZ), 0, m_nTileArraySizeZ-1 );
		
		// Move any objects out of tiles out of active range...
		for( int nArrayIndexX = nNewArrayIndexMinX; nArrayIndexX <= nNewArrayIndexMaxX; nArrayIndexX++ )
		{
			for( int nArrayIndexZ = nNewArrayIndexMinZ; nArrayIndexZ <= nNewArrayIndexMaxZ; nArrayIndexZ++ )
			{
				int 	nArrayIndex = nArrayIndexX * m_nTileArraySizeZ + nArrayIndexZ;

				foreach( TrafficAI trafficAI in m_tileArray[ nArrayIndex ].m_lTrafficAIs )
				{
					// Quickly calculate distance from centre of view - faster than Vector3.Distance()
					Vector3	v = trafficAI.transform.position - CameraLookPoint;
					v.y = 0;
					// Height is ignored. An AI out of range is reset, hidden and counted against
					// this frame's reset budget.
					if( v.sqrMagnitude < m_fTrafficUpdateCameraRange * m_fTrafficUpdateCameraRange )
					{
						if( !trafficAI.gameObject.active )
						{
							trafficAI.gameObject.SetActiveRecursively( true );
						}
					
						// Update as normal
						trafficAI.UpdateAI(false);

						// Update and existing tile
						TileTrafficAI( trafficAI, nArrayIndex );
					}
					else
					{
						// Change State
						trafficAI.ChangeAIState( TrafficAI.EAIState.k_eResetting );
						trafficAI.UpdateReset();

						// Update and existing tile
						TileTrafficAI( trafficAI, nArrayIndex );

						// Update off
						if( trafficAI.gameObject.active )
						{
							trafficAI.gameObject.SetActiveRecursively( false );
						}

						++nResetsThisFrame;
					}
				}
				
				TileRemovePendingList( nArrayIndex );
			}
		}
		
		// Move models in tiles that are out of active range into active range...
		int		nIterations = 0;
		
		// The round-robin cursor persists across frames. Its start is remembered so one frame
		// never sweeps more than one full lap.
		int		nPerserveCurrentTileResetX = m_nCurrentTileResetX;
		int		nPerserveCurrentTileResetZ = m_nCurrentTileResetZ;

		bool	bTilesLoopComplete = false;
		
		// The loop stops when resets (including those above) reach m_nMaxResetsPerFrame, when that
		// many out-of-window tiles have been processed, or after a full lap. A tile is always
		// finished once started, so the budget can be exceeded.
		while(	nResetsThisFrame < m_nMaxResetsPerFrame &&		// Just reset one class of actors
				nIterations < m_nMaxResetsPerFrame &&
				bTilesLoopComplete == false )
		{
			// Tiles inside the window were handled above and are only stepped over.
			if( m_nCurrentTileResetX < nNewArrayIndexMinX || m_nCurrentTileResetX > nNewArrayIndexMaxX ||
				m_nCurrentTileResetZ < nNewArrayIndexMinZ || m_nCurrentTileResetZ > nNewArrayIndexMaxZ )
			{
				int 	nArrayIndex = m_nCurrentTileResetX * m_nTileArraySizeZ + m_nCurrentTileResetZ;
	
				foreach( TrafficAI trafficAI in m_tileArray[ nArrayIndex ].m_lTrafficAIs )
				{
					// Change State
					trafficAI.ChangeAIState( TrafficAI.EAIState.k_eResetting );
					trafficAI.UpdateReset();
	
					// Update and existing tile
					TileTrafficAI( trafficAI, nArrayIndex );
					
					// Update off
					if( trafficAI.gameObject.active )
					{
						trafficAI.gameObject.SetActiveRecursively( false );
					}

					++nResetsThisFrame;
				}
				
				TileRemovePendingList( nArrayIndex );
				
				++nIterations;
			}
			
			// This is here, because we only want to iterate if we've done a little work
			++m_nCurrentTileResetX;
			// The cursor advances X first and wraps into Z, visiting every tile in turn.
			if( m_nCurrentTileResetX >= m_nTileArraySizeX )
			{
				m_nCurrentTileResetX = 0;
				++m_nCurrentTileResetZ;
				if( m_nCurrentTileResetZ >= m_nTileArraySizeZ )
				{
					m_nCurrentTileResetZ = 0;
				}
			}
			
			if(		m_nCurrentTileResetX == nPerserveCurrentTileResetX &&
					m_nCurrentTileResetZ == nPerserveCurrentTileResetZ	)
			{
				bTilesLoopComplete = true;
			}
		}
	}

	[ContextMenu("Link Roads")]
	public void	LinkRoads()
	{
		foreach(RoadAISection roadSection in m_allRoadAISections)
		{
			// Links are cleared before the junctions relink, so stale links don't survive.
			roadSection.m_positiveEndJunctions = null;
			roadSection.m_negativeEndJunctions = null;
			roadSection.CalcDimensions();
		}
		
		foreach(RoadAIJunction roadJunction in m_allRoadAIJunctions)
		{
			roadJunction.LinkRoads();
		}
	}

	public void	UnlinkRoads()
	{
		foreach(RoadAISection roadSection in m_allRoadAISections)
		{
			roadSection.m_positiveEndJunctions = null;
			roadSection.m_negativeEndJunctions = null;
		}
	}

	[ContextMenu("Generate Traffic")]
	public void	GenerateTraffic()
	{
		GameObject	trafficGenParent = GameObject.Find( m_sTrafficGenFolderName );
		if( trafficGenParent )
		{
			// The first object found with this name is destroyed, and a fresh empty one is
			// created.
			DestroyImmediate( trafficGenParent );
		}
		trafficGenParent = new GameObject( m_sTrafficGenFolderName );
	
		foreach(RoadAISection roadSection in m_allRoadAISections)
		{
			roadSection.GenerateTraffic( false );
		}
	}

	public void DeleteGeneratedTraffic()
	{
		GameObject	trafficGenParent = GameObject.Find( m_sTrafficGenFolderName );
		if( trafficGenParent )
		{
			DestroyImmediate( trafficGenParent );
		}
	}

	[ContextMenu("Generate Routing")]
	public void	GenerateRouting()
	{
		foreach(RoadAISection roadSection in m_allRoadAISections)
		{
			roadSection.CalcDimensions();
		}

		// Do a Floyd-Warshall algorithm
		int	nNumJunctions = 0;
		// Indices must be set before the tables below, which every junction indexes by m_nIndex.
		foreach(RoadAIJunction roadJunction in m_allRoadAIJunctions)
		{
			roadJunction.m_nIndex = nNumJunctions++;
		}

		foreach(RoadAIJunction roadJunction in m_allRoadAIJunctions)
		{
			// Each junction holds a row with the shortest known distance to every junction.
			// m_nJunctionRouteIndex holds the slot in m_linkedRoadSections to leave by. Distances
			// start at 0 to itself and infinity elsewhere, with -1 as the route; infinity plus a
			// length never wins, so unreachable junctions keep -1.
			roadJunction.m_nJunctionRouteIndex		= new int[m_allRoadAIJunctions.Length];
			roadJunction.m_fJunctionRouteDistances	= new float[m_allRoadAIJunctions.Length];
			for( int nJunctionIndex = 0; nJunctionIndex < m_allRoadAIJunctions.Length; ++nJunctionIndex )
			{
				roadJunction.m_nJunctionRouteIndex[nJunctionIndex]		= -1;
				roadJunction.m_fJunctionRouteDistances[nJunctionIndex]	= float.PositiveInfinity;
				if( nJunctionIndex == roadJunction.m_nIndex )
				{
					roadJunction.m_fJunctionRouteDistances[nJunctionIndex]	= 0;
				}
			}
		}
		
		bool	bCompleteIteration = true;
		int		nNumIterations = 0;
		// Relaxes every junction through each linked road and the junctions across it, repeating
		// full passes until a pass changes nothing.
		while( bCompleteIteration )
		{
			bCompleteIteration = false;
			
			foreach(RoadAIJunction roadJunction in m_allRoadAIJunctions)		// Junctions to j
			{
				for( int nRoadIndex = 0; nRoadIndex < roadJunction.m_linkedRoadSections.Length; ++nRoadIndex )
				{
					RoadAISection	roadSection = roadJunction.m_linkedRoadSections[nRoadIndex];						// Roads to k
					// The flag picks which end array holds the junctions across this road: the
					// negative end when set, otherwise the positive end. A null array contributes
					// nothing, so roads must be linked first.
					if( roadJunction.m_bLinkedRoadEnds[nRoadIndex] )
					{
						// The end
						if( roadSection.m_negativeEndJunctions != null )
						{
							foreach(RoadAIJunction roadJunctionIJ in roadSection.m_negativeEndJunctions)				// Junctions before j
							{
								foreach(RoadAIJunction roadJunctionOther in m_allRoadAIJunctions)						// Junctions to i
								{
									int		nOtherIndex = roadJunctionOther.m_nIndex;
				
									// The distance through a neighbour is that neighbour's
									// distance to the destination plus this road's length.
									float	fNewDist = roadJunctionIJ.m_fJunctionRouteDistances[nOtherIndex] + roadSection.GetLength();
								
									if( fNewDist < roadJunction.m_fJunctionRouteDistances[nOtherIndex] )
									{
										roadJunction.m_fJunctionRouteDistances[nOtherIndex] = fNewDist;
										roadJunction.m_nJunctionRouteIndex[nOtherIndex] = nRoadIndex;
										
										bCompleteIteration = true;
									}
								}
							}
						}
					}
					else
					{
						// The front
						if( roadSection.m_positiveEndJunctions != null )
						{
							foreach(RoadAIJunction roadJunctionIJ in roadSection.m_positiveEndJunctions)				// Junctions before j
							{
								foreach(RoadAIJunction roadJunctionOther in m_allRoadAIJunctions)						// Junctions to i
								{
									int		nOtherIndex = roadJunctionOther.m_nIndex;
				
									float	fNewDist = roadJunctionIJ.m_fJunctionRouteDistances[nOtherIndex] + roadSection.GetLength();
								
									if( fNewDist < roadJunction.m_fJunctionRouteDistances[nOtherIndex] )
									{
										roadJunction.m_fJunctionRouteDistances[nOtherIndex] = fNewDist;
										roadJunction.m_nJunctionRouteIndex[nOtherIndex] = nRoadIndex;
										
										bCompleteIteration = true;
									}
								}
							}
						}
					}
				}
			}
			
			++nNumIterations;
		}

		Debug.Log( "Routing Table Generation Complete. " + m_allRoadAIJunctions.Length + " junctions took " + nNumIterations + " iterations" );
	}

	public void	DeleteRouting()
	{
		foreach(RoadAIJunction roadJunction in m_allRoadAIJunctions)
		{
			roadJunction.m_nJunctionRouteIndex		= null;
			roadJunction.m_fJunctionRouteDistances	= null;
		}
	}
	
	public RoadAISection[]	GetAllRoadSections()
	{
		return m_allRoadAISections;
	}

	public RoadAIJunction[] GetAllRoadJunctions()
	{
		return m_allRoadAIJunctions;
	}
	
	public TrafficAI[]		GetAllTrafficAI()
	{
		return m_allTrafficAI;
	}
}
