/*
 * Runs an escort objective: the targets must survive until one finishes its route or until every
 * felon is dead. Start collects the targets from the array or a single transform, registers them
 * with LevelManager and caches each target's FollowRouteAI. On each unpaused frame where scoring
 * is allowed, Update fails the level once all targets are dead outside tutorials. It succeeds when
 * a living target completes its route or when a non-empty felon list is all dead. It also shows
 * the getting-away warning when player 1 is too far from a target and sets the elapsed clock.
 */
using UnityEngine;

public class EscortMode : MonoBehaviour 
{
	const	string					k_sLanguageSheet = "InGame";

	// Settings.
	public	Transform				m_tTarget;
	public	GameObject[]			m_oTargets;
	public	GameObject[]            m_oFelons;
	public	float					m_fFailDistance = Mathf.Infinity;
	public	string					m_sSuccessMessage = "ESCORT_SUCCESS_CELEB";
	public	string					m_sFailMessage = "CHASE_FAIL_DEFAULT";
	/// <summary>
	/// This message is sent with success when all felons are dead, apart from the route-complete
	/// message.
	/// </summary>
	public  string                  m_sFelonsArresetedMessage = "ESCORT_SUCCESS_CELEB";
	public	float					m_fGettingAwayDistance = 200.0f;
	public string					m_sGettingAwayMessage = "CHASE_GETTINGAWAY_DEFAULT";
	private int						m_nGettingAwayBulletinID = -1;

	// HUD.
	private IngameHUD				m_ingameHUD;

	// State.
	private FollowRouteAI[]			m_targetsFollowRouteAI;
	private bool[]					m_bTargetsAlive;

	// Members.
	private void Awake()
	{
		// The keys are replaced by their localised text before Start creates the bulletin from one
		// of them.
		m_sSuccessMessage = ZalnoviaCore.Localise(m_sSuccessMessage, k_sLanguageSheet);
		m_sFailMessage = ZalnoviaCore.Localise(m_sFailMessage, k_sLanguageSheet);
		m_sFelonsArresetedMessage = ZalnoviaCore.Localise(m_sFelonsArresetedMessage, k_sLanguageSheet);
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
		// This guard must stay first, because the alive and route arrays exist only when there are
		// targets.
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
			SendMessage( "OnLevelFailure", m_sFailMessage );
		}

		for( int i = 0; i < m_oTargets.Length; ++i )
		{
			if( m_bTargetsAlive[i] )
			{
				FollowRouteAI followRouteAI = m_targetsFollowRouteAI[i];
				if( followRouteAI && followRouteAI.IsRouteComplete() )
				{
					SendMessage( "OnLevelSuccess", m_sSuccessMessage );
				}

				Vector3 vToTarget = m_oTargets[i].transform.position - LevelManager.GetPlayer1().transform.position;
				// This is the squared horizontal distance from player 1; with the default of 200,
				// the warning shows beyond 40000.
				vToTarget.y = 0.0f;
				float fDistSqr = vToTarget.sqrMagnitude;
                if (fDistSqr > m_fGettingAwayDistance * m_fGettingAwayDistance)
				{
					m_ingameHUD.ShowBulletinTextID( m_nGettingAwayBulletinID, false, false );
				}
			}
		}

        if (m_oFelons != null && m_oFelons.Length > 0)
        {
            // A null or empty felon list never triggers this success, and one living felon ends
            // the scan early.
            bool allDead = true;
            for (int i = 0; i < m_oFelons.Length; ++i)
            {
                if (LevelManager.Get.IsAlive( m_oFelons[i] ))
                {
                    allDead = false;
                    break;
                }
            }

            if (allDead)
            {
                SendMessage("OnLevelSuccess", m_sFelonsArresetedMessage);
            }
        }

		m_ingameHUD.SetClockTime( LevelManager.PlayTime );
	}

}
