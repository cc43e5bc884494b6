/*
 * Runs a timed checkpoint objective: checkpoints must be hit, in a set order or in any order,
 * before play time passes a limit that each hit can extend. Start sets up LevelManager targets,
 * the hurry and checkpoint bulletins and six countdown labels. Update first advances checkpoints,
 * then compares LevelManager.PlayTime with the limit to end the level, raise the hurry warning,
 * pulse the final countdown and show the time left. IsCheckpointHit is also called by EscapeRace.
 */
using UnityEngine;

[RequireComponent (typeof (IngameHUD))]
public class EscapeMode : MonoBehaviour 
{
	const int k_iNumCountdownEntries = 6;
	const string k_sLanguageSheet = "InGame";

	//-------------------------------------------------------------------------
	// Static global strings need to be initialized after the GameController has
	// loaded its plugin so that it can do the localisation properly.
	static private bool g_bLocalisedGlobals = false;
	static private string g_sCountdownEndString = "TIME_UP_CAR_TEXT";
	//-------------------------------------------------------------------------

	// Settings.
	public	GameObject[] m_oCheckpoints;
	/// <summary>
	/// These are bonus seconds added to the limit when the checkpoint at the same index is hit; a
	/// null or shorter array just gives no bonus to the remaining checkpoints.
	/// </summary>
	public	float[] m_fCheckpointTimes;
	public	float m_fTimeLimit = 120.0f;
	public	float m_fTargetProximity = 8.0f;
	public	bool m_bCheckpointsMustDie = true;
	public	bool m_bAnyCheckpointOrder = false;
	/// <summary>
	/// When set, running out of time counts as success instead of failure.
	/// </summary>
	public	bool m_bAnyCheckpointCount = false;
	public	string m_sSuccessMessage = "ESCAPE_SUCCESS_DEFAULT";
	public	string m_sFailMessage = "ESCAPE_FAIL_DEFAULT";
	public	float m_fRunningOutOfTime = 10.0f;
	public	string m_sRunningOutOfTimeMessage = "ESCAPE_HURRY_DEFAULT";
	public	string m_sCheckpointMessage = "ESCAPE_CHECKPOINT_DEFAULT";

	// HUD.
	private IngameHUD m_ingameHUD;
	private int m_nRunningOutOfTimeBulletinID = -1;
	private int m_nCheckpointBulletinID = -1;

	// State.
	private	int m_nCurrentCheckpoint = 0;
	private	bool[] m_bCheckpointHit;
	private int[] m_countdownTextInstances;
	private	bool m_countdownStarted = false;
	private int m_lastCountdownTime;

	// Members.
	private void Awake()
	{
		// The end string is static and shared, so only the first instance localises it; a second
		// pass would feed already translated text back in as a key.
		if( !g_bLocalisedGlobals )
		{
			g_sCountdownEndString = ZalnoviaCore.Localise(g_sCountdownEndString, k_sLanguageSheet);
			g_bLocalisedGlobals = true;
		}

		m_sSuccessMessage = ZalnoviaCore.Localise(m_sSuccessMessage, k_sLanguageSheet);
		m_sFailMessage = ZalnoviaCore.Localise(m_sFailMessage, k_sLanguageSheet);
		m_sRunningOutOfTimeMessage = ZalnoviaCore.Localise(m_sRunningOutOfTimeMessage, k_sLanguageSheet);
		m_sCheckpointMessage = ZalnoviaCore.Localise(m_sCheckpointMessage, k_sLanguageSheet);

		m_ingameHUD = GetComponent<IngameHUD>();
		if( m_oCheckpoints == null || m_oCheckpoints.Length == 0 )
			enabled = false;

		m_bCheckpointHit = new bool[ m_oCheckpoints.Length ];
		for( int i = 0; i < m_bCheckpointHit.Length; ++i )
			m_bCheckpointHit[i] = false;
	}

	private void Start() 
	{
		m_nCurrentCheckpoint = 0;

		// In any-order mode every checkpoint stays active and is a target at once; in ordered mode
		// all are hidden, and only the current one is shown and targeted.
		if( m_bAnyCheckpointOrder )
			LevelManager.SetTargets( m_oCheckpoints );
		else
		{
			foreach( GameObject obj in m_oCheckpoints )
				obj.SetActiveRecursively(false);

			m_oCheckpoints[m_nCurrentCheckpoint].SetActiveRecursively(true);
			LevelManager.SetTarget( m_oCheckpoints[m_nCurrentCheckpoint] );
		}

		m_nRunningOutOfTimeBulletinID = m_ingameHUD.CreateBulletinTextID( m_sRunningOutOfTimeMessage );
		m_nCheckpointBulletinID = m_ingameHUD.CreateBulletinTextID( m_sCheckpointMessage );

		// Entry i holds the label for i whole seconds left, so entry 0 is the time-up text and
		// entries 1 to 5 show their digits; Update indexes this array by the remaining seconds.
		m_countdownTextInstances = new int[k_iNumCountdownEntries];
		for( int i = 0; i < k_iNumCountdownEntries; ++i )
		{
			if(i == 0)
				m_countdownTextInstances[i] = m_ingameHUD.CreateCountdownTextID( g_sCountdownEndString );
			else
				m_countdownTextInstances[i] = m_ingameHUD.CreateCountdownTextID( i.ToString() );
		}
		m_lastCountdownTime = 0;
		m_countdownStarted = false;

		m_ingameHUD.SetClockTime( Mathf.Max( m_fTimeLimit - LevelManager.PlayTime, 0.0f ) );
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if( Time.timeScale == 0.0f || !LevelManager.Get.CanScore() )
			return;

		if( m_bAnyCheckpointOrder )
		{
			// Update which checkpoints have been hit.
			for( int i = 0; i < m_oCheckpoints.Length; ++i )
			{
				if( !m_bCheckpointHit[ i ] && IsCheckpointHit( i ) )
				{
					if( m_fCheckpointTimes != null && i < m_fCheckpointTimes.Length )
						m_fTimeLimit += m_fCheckpointTimes[ i ];

					m_bCheckpointHit[ i ] = true;
					// In this mode m_nCurrentCheckpoint counts hits rather than naming a
					// checkpoint, so success comes when it equals the checkpoint count;
					// m_bCheckpointHit keeps a checkpoint from being counted or rewarded twice.
					++m_nCurrentCheckpoint;

					if( m_nCheckpointBulletinID != -1 )
					{
						m_ingameHUD.ShowBulletinTextID( -1, false, false );
						m_ingameHUD.ShowBulletinTextID( m_nCheckpointBulletinID, true, false );
					}
				}
			}

			if( m_nCurrentCheckpoint == m_oCheckpoints.Length )
			{
				SendMessage( "OnLevelSuccess", m_sSuccessMessage );
			}
		}
		else
		{
			if( IsCheckpointHit( m_nCurrentCheckpoint ) )
			{
				// With three checkpoints, hits on index 0 and 1 add their bonus time and move the
				// target on, and a hit on index 2 reports success.
				if( m_nCurrentCheckpoint < m_oCheckpoints.Length - 1 )
				{
					if( m_fCheckpointTimes != null && m_nCurrentCheckpoint < m_fCheckpointTimes.Length )
						m_fTimeLimit += m_fCheckpointTimes[ m_nCurrentCheckpoint ];

					m_oCheckpoints[m_nCurrentCheckpoint].SetActiveRecursively(false);

					++m_nCurrentCheckpoint;
					LevelManager.SetTarget( m_oCheckpoints[m_nCurrentCheckpoint] );
					m_oCheckpoints[m_nCurrentCheckpoint].SetActiveRecursively(true);

					if( m_nCheckpointBulletinID != -1 )
					{
						m_ingameHUD.ShowBulletinTextID( -1, false, false );
						m_ingameHUD.ShowBulletinTextID( m_nCheckpointBulletinID, true, false );
					}
				}
				else
				{
					SendMessage( "OnLevelSuccess", m_sSuccessMessage );
				}
			}
		}

		// The timeout is tested before the hurry window: with a limit of 120 and
		// m_fRunningOutOfTime of 10, play time from 110 to 120 shows the hurry bulletin and the
		// critical clock, and anything past 120 ends the level.
		if( LevelManager.PlayTime > m_fTimeLimit )
		{
			m_countdownStarted = false;

			if( m_bAnyCheckpointCount )
			{
				SendMessage( "OnLevelSuccess", m_sSuccessMessage );
			}
			else
			{
				SendMessage( "OnLevelFailure", m_sFailMessage );
			}
		}
		else if( LevelManager.PlayTime > m_fTimeLimit - m_fRunningOutOfTime )
		{
			m_ingameHUD.ShowBulletinTextID( m_nRunningOutOfTimeBulletinID, false, false );

			m_ingameHUD.StartClockTimerCritical();

			float remainingTime = m_fTimeLimit - LevelManager.PlayTime;
			// At 116.3 seconds against a limit of 120, 3.7 seconds remain and flooring gives 3, so
			// entry 3 pulses; only the values 0 to 5 have entries.
			int remainingSeconds = Mathf.FloorToInt(remainingTime);

			// Countdown 5,4,3,2,1,0
			if( remainingSeconds >= 0 && remainingSeconds < k_iNumCountdownEntries )
			{
				Vector3 bulletinPos = LevelManager.GetPlayer1().transform.position;
				
				// A label pulses only when the whole second changes, so each number shows once
				// instead of every frame; if a bonus pushes the limit back, the new values start
				// the sequence again.
				if( m_countdownStarted == false || remainingSeconds != m_lastCountdownTime )
				{
					m_ingameHUD.PulseCountdownMessage( m_countdownTextInstances[remainingSeconds], bulletinPos );
					m_countdownStarted = true;
					m_lastCountdownTime = remainingSeconds;
				}
			}
		}
		else
		{
			m_ingameHUD.StopClockTimerCritical();
		}

		m_ingameHUD.SetClockTime( Mathf.Max( m_fTimeLimit - LevelManager.PlayTime, 0.0f ) );
	}

	public bool IsCheckpointHit( int nCheckIndex )
	{
		if( m_bCheckpointsMustDie )
		{
			return !LevelManager.Get.IsAlive( m_oCheckpoints[nCheckIndex] );
		}
		else
		{
			Vector3 vToTarget = m_oCheckpoints[nCheckIndex].transform.position - LevelManager.GetPlayer1().transform.position;
			vToTarget.y = 0.0f;
			float fDistSqr = vToTarget.sqrMagnitude;

			// In must-die mode a hit only means the checkpoint is dead. Otherwise either player
			// must be within range horizontally, edge included. Player 2's value defaults to just
			// over the range squared, so without a second player that test fails: with a range of
			// 8, 65 is never within 64.
			float fDistSqr2 = m_fTargetProximity * m_fTargetProximity + 1.0f;

			if( GameManager.Get.In2PlayerMode && LevelManager.GetPlayer2() )
			{
				Vector3 vToTarget2 = m_oCheckpoints[nCheckIndex].transform.position - LevelManager.GetPlayer2().transform.position;
				vToTarget2.y = 0.0f;
				fDistSqr2 = vToTarget2.sqrMagnitude;
			}

			if( fDistSqr <= m_fTargetProximity * m_fTargetProximity || fDistSqr2 <= m_fTargetProximity * m_fTargetProximity )
				return true;
		}

		return false;
	}
	public void SetAttribute( string sArgument )
	{
		// The text is split at the first dot, so "TimeLimit.90" sets a 90-second limit that the
		// next Update uses; text without a dot is ignored.
		int nNameIndex = sArgument.IndexOf('.');
		if( nNameIndex == -1 )
			return;

		string sName = sArgument.Substring( 0, nNameIndex );
		string sValue = sArgument.Substring( nNameIndex + 1 );

		if( sName == "TimeLimit" )
			m_fTimeLimit = float.Parse( sValue );
	}
}
