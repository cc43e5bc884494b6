/*
 * Ranks the vehicles of an escape level by race position, using the checkpoints, range and hit
 * test of the EscapeMode on the same object. On each unpaused frame, Update advances every
 * vehicle's last reached checkpoint and re-sorts the vehicles and their RacePosition records
 * together. It shows a position bulletin when a player reaches a checkpoint and flags the AI
 * vehicles ahead of the leading player as driving away. GetRacePosition reads the resulting order.
 */
using UnityEngine;

[RequireComponent(typeof(EscapeMode))]
public class EscapeRace : MonoBehaviour 
{
	const string k_sLanguageSheet = "InGame";

	[System.Serializable]
	public class RacePosition
	{
		public bool				m_bIsAPlayer = false;
		/// <summary>
		/// -1 means no checkpoint has been reached yet, so the first one aimed for is index 0.
		/// </summary>
		public int				m_nLastCheckpoint = -1;
		public DriveAI			m_driveAI = null;
		/// <summary>
		/// This is the previous point used for checkpoint 0 when judging whether an AI vehicle has
		/// passed it.
		/// </summary>
		public Vector3			m_vStartPos;
		public float			m_fLastCheckpointTime = 0.0f;
		public float			m_fDistSqrToNextCheckpoint = 0.0f;
	}

	public	GameObject[]		m_oVehicles;
	public	string[]			m_sRacePositionMessages = new string[4] {"RACE_1ST_PLACE",
																	     "RACE_2ND_PLACE",
																	     "RACE_3RD_PLACE",
																	     "RACE_4TH_PLACE"}; 

	private	EscapeMode			m_escapeMode;
	private IngameHUD			m_ingameHUD;
	private RacePosition[]		m_racePositions;
	private int[]				m_nRacePositionBulletinIDs;

	private void Awake()
	{
		for(int i=0; i < m_sRacePositionMessages.Length; i++)
			m_sRacePositionMessages[i] = ZalnoviaCore.Localise(m_sRacePositionMessages[i], k_sLanguageSheet);

		m_escapeMode = GetComponent<EscapeMode>();
		m_ingameHUD = GetComponent<IngameHUD>();
		if( m_escapeMode == null || 
			m_escapeMode.m_oCheckpoints == null || m_escapeMode.m_oCheckpoints.Length == 0 ||
			m_oVehicles == null || m_oVehicles.Length == 0 )
		{
			enabled = false;
			return;
		}

		m_racePositions = new RacePosition[ m_oVehicles.Length ];
		for( int i = 0; i < m_racePositions.Length; ++i )
		{
			m_racePositions[i] = new RacePosition();
			m_racePositions[i].m_driveAI = m_oVehicles[i].GetComponent<DriveAI>();
			if( m_racePositions[i].m_driveAI != null )
				m_racePositions[i].m_driveAI.m_bCatchupCustomDrivingAway = true;
			m_racePositions[i].m_vStartPos = m_oVehicles[i].transform.position;
		}
	}

	private void Start() 
	{
		m_nRacePositionBulletinIDs = new int[ m_oVehicles.Length ];

		for( int i = 0; i < m_racePositions.Length; ++i )
		{
			m_racePositions[i].m_bIsAPlayer = LevelManager.Get.IsAPlayer( m_oVehicles[i] );

			if( m_sRacePositionMessages != null && i < m_sRacePositionMessages.Length )
			{
				// Bulletin i names place i+1 and is picked by list slot, not by vehicle; slots
				// beyond the message array get -1.
				m_nRacePositionBulletinIDs[i] = m_ingameHUD.CreateBulletinTextID( m_sRacePositionMessages[i] );
			}
			else
			{
				m_nRacePositionBulletinIDs[i] = -1;
			}
		}
	}

	// Update is called once per frame
	private void Update () 
	{
		if( Time.timeScale == 0.0f )
			return;

		for( int i = 0; i < m_oVehicles.Length; ++i )
		{
			int nNextCheckpoint = m_racePositions[i].m_nLastCheckpoint + 1;
			if( nNextCheckpoint < m_escapeMode.m_oCheckpoints.Length )
			{
				Vector3 vToNextCheckpoint = m_oVehicles[i].transform.position - m_escapeMode.m_oCheckpoints[ nNextCheckpoint ].transform.position;
				vToNextCheckpoint.y = 0.0f;
				m_racePositions[i].m_fDistSqrToNextCheckpoint = vToNextCheckpoint.sqrMagnitude;
				bool bGoalReached = false;
				if( m_racePositions[i].m_bIsAPlayer )
				{
					// Players use EscapeMode's own test, which checks the checkpoint's state or
					// either player's distance, not this vehicle's position.
					bGoalReached = m_escapeMode.IsCheckpointHit( nNextCheckpoint );
				}
				else
				{
					Vector3 vLastDir;
					if( nNextCheckpoint == 0 )
					{
						vLastDir = m_racePositions[i].m_vStartPos - m_escapeMode.m_oCheckpoints[ nNextCheckpoint ].transform.position;
					}
					else
					{
						vLastDir = m_escapeMode.m_oCheckpoints[ nNextCheckpoint - 1 ].transform.position - m_escapeMode.m_oCheckpoints[ nNextCheckpoint ].transform.position;
					}
					vLastDir.y = 0.0f;
					// An AI reaches the checkpoint inside the range or once past it: with the
					// previous point at z 0 and the checkpoint at z 100, a car at z 105 gives a
					// dot of -100 × 5 = -500, which is below zero.
					float fDot = Vector3.Dot( vLastDir, vToNextCheckpoint );
					bGoalReached = m_racePositions[i].m_fDistSqrToNextCheckpoint <= m_escapeMode.m_fTargetProximity * m_escapeMode.m_fTargetProximity
									 || fDot < 0.0f;
				}

				if( bGoalReached )
				{
					if( m_racePositions[i].m_bIsAPlayer )
					{
						m_ingameHUD.ShowBulletinTextID( -1,									false, false );
						m_ingameHUD.ShowBulletinTextID( m_nRacePositionBulletinIDs[i],		true, false );
					}

					m_racePositions[i].m_nLastCheckpoint = nNextCheckpoint;
					m_racePositions[i].m_fLastCheckpointTime = LevelManager.PlayTime;
					++nNextCheckpoint;
					if( nNextCheckpoint < m_escapeMode.m_oCheckpoints.Length )
					{
						// Only the squared length is kept, so the reversed subtraction gives the
						// same value; a car with no checkpoint left gets distance 0.
						vToNextCheckpoint = m_escapeMode.m_oCheckpoints[ nNextCheckpoint ].transform.position - m_oVehicles[i].transform.position;
						vToNextCheckpoint.y = 0.0f;
						m_racePositions[i].m_fDistSqrToNextCheckpoint = vToNextCheckpoint.sqrMagnitude;
					}
					else
					{
						m_racePositions[i].m_fDistSqrToNextCheckpoint = 0.0f;
					}
				}
			}
		}

		// Sort the cars by their race positions.
		bool bIsInRaceOrder = false;
		for( int i = 0; i < m_oVehicles.Length && !bIsInRaceOrder; ++i )
		{
			if( m_racePositions[i].m_nLastCheckpoint < m_escapeMode.m_oCheckpoints.Length - 1 )
			{
				bIsInRaceOrder = true;
				// Bubble passes run from the back down to slot i and move a car forward when it
				// has reached more checkpoints, or as many and is nearer the next one. Both arrays
				// swap together so their indices stay matched. A pass with no swap ends the sort.
				// A car that has reached the final checkpoint is never moved behind another, so
				// finishing order holds.
				for( int r = m_oVehicles.Length - 1; r > i; --r )
				{
					if( m_racePositions[r].m_nLastCheckpoint > m_racePositions[r-1].m_nLastCheckpoint ||
						( m_racePositions[r].m_nLastCheckpoint == m_racePositions[r-1].m_nLastCheckpoint &&
						  m_racePositions[r].m_fDistSqrToNextCheckpoint < m_racePositions[r-1].m_fDistSqrToNextCheckpoint ) )
					{
						GameObject temp = m_oVehicles[r];
						m_oVehicles[r] = m_oVehicles[r-1];
						m_oVehicles[r-1] = temp;

						RacePosition tempStats = m_racePositions[r];
						m_racePositions[r] = m_racePositions[r-1];
						m_racePositions[r-1] = tempStats;

						bIsInRaceOrder = false;
					}
				}
			}
		}

		// Every AI listed before the first player is flagged as driving away; the player and
		// everyone behind get false.
		bool bIsFirstCarInList = true;
		for( int i = 0; i < m_racePositions.Length; ++i )
		{
			if( m_racePositions[i].m_bIsAPlayer )
			{
				bIsFirstCarInList = false;
			}
			
			if( m_racePositions[i].m_driveAI != null )
				m_racePositions[i].m_driveAI.m_bCatchupIsDrivingAway = bIsFirstCarInList;
		}
	}

	public int GetRacePosition( GameObject oVehicle )
	{
		// Returns 1 for the leader in the order left by the last Update, and 0 for a vehicle not
		// in the list.
		for( int i = 0; i < m_oVehicles.Length; ++i )
		{
			if( m_oVehicles[i] == oVehicle )
				return i + 1;
		}

		return 0;
	}
}
