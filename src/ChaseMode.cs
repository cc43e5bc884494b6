/*
 * Runs a chase objective in which every target must be destroyed before one escapes. Start takes
 * targets from the array, or from the single transform when the array is empty, hands them to
 * LevelManager and caches each target's FollowRouteAI. On each unpaused frame where scoring is
 * allowed, Update reports success once all targets are dead outside tutorials. It reports failure
 * when a living target completes its route or outruns the fail distance, and it also drives the
 * getting-away warning and the elapsed-time clock.
 */
using UnityEngine;

public class ChaseMode : MonoBehaviour 
{
	const string k_sLanguageSheet = "InGame";

	// Settings.
	public	Transform						m_tTarget;
	public	GameObject[]					m_oTargets;
	/// <summary>
	/// Infinity leaves distance failure off, because its square is still infinity and no squared
	/// distance can exceed it.
	/// </summary>
	public	float							m_fFailDistance = Mathf.Infinity;
	public	string							m_sSuccessMessage = "CHASE_SUCCESS_DEFAULT";
	public	string							m_sFailMessage = "CHASE_FAIL_DEFAULT";
	public	float							m_fGettingAwayDistance = 200.0f;
	public string							m_sGettingAwayMessage = "CHASE_GETTINGAWAY_DEFAULT";
	private int								m_nGettingAwayBulletinID = -1;

	// HUD.
	private IngameHUD						m_ingameHUD;

	// State.
	private FollowRouteAI[]					m_targetsFollowRouteAI;
	private bool[]							m_bTargetsAlive;

	// Members.
	private void Awake()
	{
		// The fields start as sheet keys and are replaced here by their localised text, before
		// Start builds the bulletin from them.
		m_sSuccessMessage = ZalnoviaCore.Localise(m_sSuccessMessage, k_sLanguageSheet);
		m_sFailMessage = ZalnoviaCore.Localise(m_sFailMessage, k_sLanguageSheet);
		m_sGettingAwayMessage = ZalnoviaCore.Localise(m_sGettingAwayMessage, k_sLanguageSheet);

		m_ingameHUD = GetComponent<IngameHUD>();
	}

	private void Start() 
	{
		if( m_oTargets != null && m_oTargets.Length > 0 )
			LevelManager.SetTargets( m_oTargets );
		else if(m_tTarget)
		{
			m_oTargets = new GameObject[1];
			m_oTargets[0] = m_tTarget.gameObject;
			LevelManager.SetTargets (m_oTargets);
		}

		if( m_oTargets != null && m_oTargets.Length > 0 )
		{
			m_targetsFollowRouteAI = new FollowRouteAI[ m_oTargets.Length ];
			for( int i = 0; i < m_targetsFollowRouteAI.Length; ++i )
				m_targetsFollowRouteAI[i] = m_oTargets[i].GetComponent<FollowRouteAI>();

			m_bTargetsAlive = new bool[ m_oTargets.Length ];
			for( int i = 0; i < m_bTargetsAlive.Length; ++i )
				m_bTargetsAlive[i] = LevelManager.Get.IsAlive( m_oTargets[i] );
		}
	
		m_nGettingAwayBulletinID = m_ingameHUD.CreateBulletinTextID( m_sGettingAwayMessage );
	}

	private void Update() 
	{
		// This guard must stay first, because the alive and route arrays are only built when there
		// are targets.
		if( m_oTargets == null || m_oTargets.Length == 0 || Time.timeScale == 0.0f || !LevelManager.Get.CanScore() )
			return;

		int nDeadTargets = 0;

		for( int i = 0; i < m_oTargets.Length; ++i )
		{
			m_bTargetsAlive[i] = LevelManager.Get.IsAlive( m_oTargets[i] );
			if( !m_bTargetsAlive[i] )
				++nDeadTargets;
		}

		if( nDeadTargets == m_oTargets.Length && GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial )
		{
			SendMessage( "OnLevelSuccess", m_sSuccessMessage );
		}

		for( int i = 0; i < m_oTargets.Length; ++i )
		{
			if( m_bTargetsAlive[i] )
			{
				FollowRouteAI followRouteAI = m_targetsFollowRouteAI[i];
				if( followRouteAI && followRouteAI.IsRouteComplete() )
				{
					SendMessage( "OnLevelFailure", m_sFailMessage );
				}

				Vector3 vToTarget = m_oTargets[i].transform.position - LevelManager.GetPlayer1().transform.position;
				// Height is ignored and squared lengths are compared to avoid a square root; with
				// a fail distance of 300, a target 310 away gives 96100 > 90000 and fails the
				// level.
				vToTarget.y = 0.0f;
				float fDistSqr = vToTarget.sqrMagnitude;
				if( fDistSqr > m_fFailDistance * m_fFailDistance )
				{
					SendMessage( "OnLevelFailure", m_sFailMessage );
				}
				else if( fDistSqr > m_fGettingAwayDistance * m_fGettingAwayDistance )
				{
					m_ingameHUD.ShowBulletinTextID( m_nGettingAwayBulletinID, false, false );
				}
			}
		}

		m_ingameHUD.SetClockTime( LevelManager.PlayTime );
	}
	public void SetAttribute( string sArgument )
	{
		// The text is split at the first dot, so "FailDistance.12.5" sets 12.5; text without a dot
		// is ignored, and float.Parse throws on a non-number.
		int nNameIndex = sArgument.IndexOf('.');
		if( nNameIndex == -1 )
			return;

		string sName = sArgument.Substring( 0, nNameIndex );
		string sValue = sArgument.Substring( nNameIndex + 1 );

		if( sName == "FailDistance" )
			m_fFailDistance = float.Parse( sValue );
	}
}
