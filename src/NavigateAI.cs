/*
 * Steers a vehicle toward m_vTargetPoint by choosing, each frame, the point its DriveAI drives to.
 * While a horizontal raycast to the target is clear it drives straight there. When the ray is
 * blocked it heads to a point on a road linked to a nearby junction, then hops from junction to
 * junction along RoadAIJunction routes until sight is regained. Update runs the per-state logic,
 * and ChangeNavState does entry work that may redirect to another state before storing one.
 * Nothing moves while the state is k_eNone, so a caller must call ChangeNavState to start
 * navigation.
 */
using UnityEngine;

[RequireComponent( typeof( DriveAI ) )]

public class NavigateAI : MonoBehaviour
{
	#region Static Data
	
	// ENUMERATIONS
	
	public enum ENavState {
		k_eNone,
		k_eDriveToTarget,
		k_eDriveToRoad,
		k_eDriveToJunction
	};
	
	/// <summary>
	/// Reach threshold for road points and junctions, compared squared, so 10 becomes 100.
	/// </summary>
	private const float k_fReachPointDist = 10.0f;
	/// <summary>
	/// Search radius used both for the junction nearest the target and for the junction nearest the
	/// vehicle.
	/// </summary>
	private const float k_fJunctionSearchRadius = 150.0f;

	/// <summary>
	/// Only colliders on this layer block line of sight; other layers are ignored by the raycast.
	/// </summary>
	private const int k_nLayerMaskCollision = 1 << 10;	// Layer 10 is for collision (Based on ground plane raycast)
	
	#endregion


	#region External Fields
	
	/// <summary>
	/// Read every frame, so moving it retargets navigation without a state change.
	/// </summary>
	public Vector3 m_vTargetPoint;
	
	#endregion
	
	
	#region Private Fields
	
	private DriveAI m_driveAI;
	
	private ENavState m_eNavState;
	/// <summary>
	/// Recomputed at the top of each active Update before the state switch reads it.
	/// </summary>
	private bool m_bLineOfSight;
	
	/// <summary>
	/// Filled by ChangeNavState when entering k_eDriveToRoad; m_vRoadPoint is the matching out
	/// position from GetClosestRoad.
	/// </summary>
	private RoadAISection m_closestRoadAISection;
	private Vector3 m_vRoadPoint;
	/// <summary>
	/// m_targetJunction is nearest the target; m_nextJunction is the junction currently driven to,
	/// and null once the route ends.
	/// </summary>
	private RoadAIJunction m_targetJunction;
	private RoadAIJunction m_nextJunction;
	
	#endregion
	
	
	#region Properties

	public ENavState NavState
	{
		get { return m_eNavState; }
	}
	
	#endregion
	
	
	#region Start / Update
	
	void Awake()
	{
		m_driveAI = GetComponent<DriveAI>();
		
		if(m_driveAI == null)
		{
			Debug.Log( "ERROR: " + name + " has no DriveAI script so cannot drive - please add it now." );
			// Disabling the component stops Update from running at all.
			enabled = false;
		}
	}
	
	// Use this for initialization
	void Start()
	{
		if(LevelManager.Get == null)
		{
			Debug.LogError( "ERROR: " + name + " needs a LevelManager and none exists in the scene - please add one to the main camera now." );
			// Update dereferences LevelManager.Get without a check, so it relies on this early
			// disable.
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Time.timeScale == 0)
			return;

		if(LevelManager.Get.IsCutsceneControlling( gameObject ))
			return;
	
		if(m_eNavState == ENavState.k_eNone)
			return;
		
		RaycastHit raycastHit;
		
		// Test if target is in line of sight
		Vector3 vDirectionToTarget = m_vTargetPoint - transform.position;
		// Height is dropped, so the ray is horizontal and the length is the flat distance.
		vDirectionToTarget.y = 0.0f;
		float fDistanceToTarget = vDirectionToTarget.magnitude;
		vDirectionToTarget /= fDistanceToTarget;
		// True when no layer-10 collider lies between the vehicle and the target within that flat
		// distance.
		m_bLineOfSight = !Physics.Raycast(transform.position, vDirectionToTarget, out raycastHit, fDistanceToTarget, k_nLayerMaskCollision);

		switch(m_eNavState)
		{
		case ENavState.k_eDriveToTarget:
			m_driveAI.m_vDrivePoint = m_vTargetPoint;
			
			if(!m_bLineOfSight)
				ChangeNavState( ENavState.k_eDriveToRoad );
			
			break;
		
		case ENavState.k_eDriveToRoad:
			m_driveAI.m_vDrivePoint = m_vRoadPoint;
			
			Vector3 vDistanceToRoadPoint = m_vRoadPoint - transform.position;
			vDistanceToRoadPoint.y = 0.0f;
			
			// Uses flat distance, so a road point above or below still counts as reached within 10
			// units.
			if(vDistanceToRoadPoint.sqrMagnitude < k_fReachPointDist * k_fReachPointDist)
			{
				// When we reach the starting point of a road, we need to get a next junction
				m_targetJunction = LevelManager.Get.GetClosestJunction( m_vTargetPoint, k_fJunctionSearchRadius );

				if(m_targetJunction != null)
				{
					bool bForwards = m_closestRoadAISection.GetDriveDirection( transform.forward );
					m_nextJunction = m_closestRoadAISection.GetRouteNextJunction( m_targetJunction, bForwards, !bForwards );
					
					// With no target or next junction found, the state stays k_eDriveToRoad and
					// the vehicle keeps heading to the road point.
					if(m_nextJunction != null)
						ChangeNavState( ENavState.k_eDriveToJunction );
				}
			}

			// Checked after the road step, so regained sight overrides a switch to
			// k_eDriveToJunction made in the same frame.
			if(m_bLineOfSight)
				ChangeNavState( ENavState.k_eDriveToTarget );

			break;
			
		case ENavState.k_eDriveToJunction:
			
			// Re-queried every frame so a moving target changes the route goal.
			m_targetJunction = LevelManager.Get.GetClosestJunction( m_vTargetPoint, k_fJunctionSearchRadius );

			if(m_nextJunction != null)
			{
				m_driveAI.m_vDrivePoint = m_nextJunction.transform.position;

				Vector3 vDistanceToJunction = m_nextJunction.transform.position - transform.position;
				// Full 3D distance here, unlike the flattened road-point check.
				if(vDistanceToJunction.sqrMagnitude < k_fReachPointDist * k_fReachPointDist)
				{
					// Clearing m_nextJunction sends the next frame into the creep branch below.
					if(m_nextJunction == m_targetJunction || m_targetJunction == null)
						m_nextJunction = null;
					else
						m_nextJunction = m_nextJunction.GetRouteNextJunction( m_targetJunction );
				}
			}
			else
			{
				RoadAIJunction aiJunction = LevelManager.Get.GetClosestJunction( transform.position, k_fJunctionSearchRadius );
				
				// If we didn't find a next junction, it could be that we have a local minima, so creep towards the target
				RoadAIJunction creepJunction = null;
				// Asks the junction nearest the vehicle for its next route step; if that is a
				// different junction the vehicle drives there, otherwise DriveAI stops while the
				// state stays k_eDriveToJunction and retries each frame.
				if(aiJunction != null && m_targetJunction != null)
					creepJunction = aiJunction.GetRouteNextJunction( m_targetJunction );
				
				if(creepJunction != null && creepJunction != aiJunction)
				{
					m_nextJunction = creepJunction;
					m_driveAI.m_vDrivePoint = m_nextJunction.transform.position;
					m_driveAI.ChangeDriveState( DriveAI.EDriveState.k_eDriveToPoint );				
				}
				else
				{
					m_driveAI.ChangeDriveState( DriveAI.EDriveState.k_eNone );				
				}
			}
			
			if(m_bLineOfSight)
				ChangeNavState( ENavState.k_eDriveToTarget );
						
			break;
		}
	}

	#endregion


	#region Public Functions
	
	/// <summary>
	/// Does entry work for the new state and stores it last. The k_eDriveToRoad case can recurse
	/// and return early, so the stored state is the one it redirected to: with no junction within
	/// 150 units, k_eDriveToTarget is stored instead. Entering k_eDriveToRoad or k_eDriveToJunction
	/// leaves DriveAI's drive state unchanged; only Update moves m_vDrivePoint.
	/// </summary>
	public void ChangeNavState(ENavState eNewNavState)
	{
		switch(m_eNavState)
		{
		case ENavState.k_eNone:
			break;
		case ENavState.k_eDriveToTarget:
			break;
		case ENavState.k_eDriveToRoad:
			break;
		case ENavState.k_eDriveToJunction:
			break;
		}
		
		switch(eNewNavState)
		{
		case ENavState.k_eNone:
			m_driveAI.ChangeDriveState( DriveAI.EDriveState.k_eNone );
			break;
			
		case ENavState.k_eDriveToTarget:
			m_driveAI.ChangeDriveState( DriveAI.EDriveState.k_eDriveToPoint );
			break;
			
		case ENavState.k_eDriveToRoad:
			
			// When we find a road, we need to get a starting junction
			m_nextJunction = LevelManager.Get.GetClosestJunction( transform.position, k_fJunctionSearchRadius );
			
			if(m_nextJunction == null)
			{
				ChangeNavState( ENavState.k_eDriveToTarget );
				return;
			}
			
			Vector3 vDistanceToJunction = m_nextJunction.transform.position - transform.position;
			
			// Already within 10 units of the starting junction, so the road step is skipped and
			// m_nextJunction becomes the first hop.
			if(vDistanceToJunction.sqrMagnitude < k_fReachPointDist * k_fReachPointDist)
			{
				ChangeNavState( ENavState.k_eDriveToJunction );
				return;
			}
			
			// If it has a road then use that
			m_closestRoadAISection = m_nextJunction.GetClosestRoad( transform.position, out m_vRoadPoint );
			
			if(m_closestRoadAISection == null)
			{
				ChangeNavState( ENavState.k_eDriveToTarget );
				return;
			}

			break;
		
		case ENavState.k_eDriveToJunction:
			break;
		}
		
		m_eNavState = eNewNavState;
	}
	
	#endregion
}
