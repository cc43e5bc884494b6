/*
 * Runs an objective with two groups. Targets win the level when all are dead outside tutorials,
 * when a living one completes its route, or when one gets beyond the fail distance from player 1.
 * The escort group fails the level when all of it is lost outside tutorials. Start collects
 * targets from the array or a single transform, registers them with LevelManager and records which
 * targets and escorts are alive. On each unpaused frame where scoring is allowed, Update recounts
 * both groups, reports the outcome, shows the getting-away warning and sets the elapsed clock.
 */
using UnityEngine;

public class EscortWithTargetMode : MonoBehaviour 
{
	const	string					k_sLanguageSheet = "InGame";

	// Settings.
	public	Transform				m_tEscortTarget;
	public	GameObject[]			m_oEscortTargets;
	public	GameObject[]            m_oEscort;
	public	float					m_fFailDistance = Mathf.Infinity;
	public	string					m_sSuccessMessage = "CHASE_SUCCESS_DEFAULT";
	public	string					m_sFailMessage = "CHASE_FAIL_DEFAULT";
	public	float					m_fGettingAwayDistance = 200.0f;
	public string					m_sGettingAwayMessage = "CHASE_GETTINGAWAY_DEFAULT";
	private int						m_nGettingAwayBulletinID = -1;

	// HUD.
	private IngameHUD				m_ingameHUD;

	// State.
	private FollowRouteAI[]			m_targetsFollowRouteAI;
	private bool[]					m_bTargetsAlive;
	private bool[]					m_bEscortAlive;

	// Members.
	private void Awake()
	{
		m_sSuccessMessage = ZalnoviaCore.Localise(m_sSuccessMessage, k_sLanguageSheet);
		m_sFailMessage = ZalnoviaCore.Localise(m_sFailMessage, k_sLanguageSheet);
		m_sGettingAwayMessage = ZalnoviaCore.Localise(m_sGettingAwayMessage, k_sLanguageSheet);

		m_ingameHUD = GetComponent<IngameHUD>();
	}

	private void Start() 
	{
		if( m_oEscortTargets != null && m_oEscortTargets.Length > 0 )
			LevelManager.SetTargets( m_oEscortTargets );
		else if(m_tEscortTarget)
		{
			m_oEscortTargets = new GameObject[1];
			m_oEscortTargets[0] = m_tEscortTarget.gameObject;
			LevelManager.SetTargets (m_oEscortTargets);
		}

		if( m_oEscortTargets != null && m_oEscortTargets.Length > 0 )
		{
			m_targetsFollowRouteAI = new FollowRouteAI[ m_oEscortTargets.Length ];
			for( int i = 0; i < m_targetsFollowRouteAI.Length; ++i )
				m_targetsFollowRouteAI[i] = m_oEscortTargets[i].GetComponent<FollowRouteAI>();

			m_bTargetsAlive = new bool[ m_oEscortTargets.Length ];
			for( int i = 0; i < m_bTargetsAlive.Length; ++i )
				m_bTargetsAlive[i] = LevelManager.Get.IsAlive( m_oEscortTargets[i] );
		}

		// Update reads m_oEscort's length without a check whenever targets exist, so the escort
		// list must be assigned for such levels.
		if( m_oEscort != null && m_oEscort.Length > 0 )
		{
			m_bEscortAlive = new bool[m_oEscort.Length];
			for (int i = 0; i < m_bEscortAlive.Length; ++i)
				m_bEscortAlive[i] = LevelManager.Get.IsAlive( m_oEscort[i] );
		}

		m_nGettingAwayBulletinID = m_ingameHUD.CreateBulletinTextID( m_sGettingAwayMessage );
	}

	private void Update() 
	{
		if( m_oEscortTargets == null || m_oEscortTargets.Length == 0 || Time.timeScale == 0.0f || !LevelManager.Get.CanScore() )
			return;

		int nDeadTargets = 0;

		for( int i = 0; i < m_oEscortTargets.Length; ++i )
		{
			m_bTargetsAlive[i] = LevelManager.Get.IsAlive( m_oEscortTargets[i] );
			if( !m_bTargetsAlive[i] )
				++nDeadTargets;
		}

		int nDeadEscorts = 0;
		for (int i = 0; i < m_oEscort.Length; ++i)
		{
			m_bEscortAlive[i] = LevelManager.Get.IsAlive(m_oEscort[i]);
			if (!m_bEscortAlive[i])
				++nDeadEscorts;
		}

		// Target deaths are checked first, so if both groups are wiped out in one frame only
		// success is sent. With an empty escort list, 0 dead equals its length of 0, and failure
		// is sent on every frame where the targets are not all dead.
		if (nDeadTargets == m_oEscortTargets.Length &&  GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
		{
			SendMessage("OnLevelSuccess", m_sSuccessMessage);
		}
		else if (nDeadEscorts == m_oEscort.Length && GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
		{
			SendMessage("OnLevelFailure", m_sFailMessage);

		}

		for( int i = 0; i < m_oEscortTargets.Length; ++i )
		{
			if( m_bTargetsAlive[i] )
			{
				FollowRouteAI followRouteAI = m_targetsFollowRouteAI[i];
				if( followRouteAI && followRouteAI.IsRouteComplete() )
				{
					SendMessage( "OnLevelSuccess", m_sSuccessMessage );
				}

				// This is the squared horizontal distance; with a getting-away distance of 200,
				// the warning shows past 40000.
				Vector3 vToTarget = m_oEscortTargets[i].transform.position - LevelManager.GetPlayer1().transform.position;
				vToTarget.y = 0.0f;
				float fDistSqr = vToTarget.sqrMagnitude;
				// Here, outrunning the fail distance counts as success; the default of infinity
				// keeps this check off.
				if( fDistSqr > m_fFailDistance * m_fFailDistance )
				{
					SendMessage( "OnLevelSuccess", m_sSuccessMessage );
				}
				else if( fDistSqr > m_fGettingAwayDistance * m_fGettingAwayDistance )
				{
					m_ingameHUD.ShowBulletinTextID( m_nGettingAwayBulletinID, false, false );
				}
			}
		}

		m_ingameHUD.SetClockTime( LevelManager.PlayTime );
	}

}
