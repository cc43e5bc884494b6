/*
 * Represents a road junction as a box trigger and links it to road sections whose boxes overlap
 * it, recording on both sides which end of each road meets it. The Link Roads context menu runs
 * the link pass, which fills m_linkedRoadSections and m_bLinkedRoadEnds and appends this junction
 * to each road's positive or negative end array. Route queries read m_nJunctionRouteIndex and
 * m_fJunctionRouteDistances, both indexed by a target junction's m_nIndex, which this class reads
 * but never fills. Other queries find the nearest linked road to a point, the exit road facing a
 * direction, and whether a point lies inside the box.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof( BoxCollider ) )]

public class RoadAIJunction : MonoBehaviour
{
	#region External Fields
	
	public RoadAISection[] m_linkedRoadSections;		// the roads entering or exiting this junction
	public bool[] m_bLinkedRoadEnds;					// flags whether each road connects to its end or start
	
	/// <summary>
	/// For target index t, the slot in m_linkedRoadSections to take toward t; negative means no
	/// route.
	/// </summary>
	public int[] m_nJunctionRouteIndex;
	/// <summary>
	/// Route distance from this junction to junction t, used to choose among several junctions at a
	/// road's far end.
	/// </summary>
	public float[] m_fJunctionRouteDistances;

	public bool m_bHasTrafficLights = true;

	#endregion

	#region Other Fields	//(used by other scripts)

	/// <summary>
	/// Left at -1, this junction fails the range check in GetRouteNextRoadSection when used as a
	/// target.
	/// </summary>
	public int m_nIndex = -1;

	#endregion
	
	#region Unity Functions
	
	void Start()
	{
		// At runtime the whole object is deactivated and its collider disabled; other scripts
		// still read the arrays.
		gameObject.active = false;
		
		collider.isTrigger = true;
		collider.enabled = false;
	}

	#endregion

	#region Public Functions
	
	[ContextMenu("Link Roads")]
	public void LinkRoads()
	{
		GetLinkedRoadSections();
	}

	#endregion
	
	#region Private Functions
	
	/// <summary>
	/// Links a road only when two overlap tests both pass: the junction's corners projected into
	/// road space meet the road box, and the road's corners projected into junction space meet the
	/// junction box. Each test is axis-aligned in only one box's frame, so requiring both filters
	/// rotated boxes that overlap in just one frame.
	/// </summary>
	private void GetLinkedRoadSections()
	{
		List<RoadAISection> aiRoadSections = new List<RoadAISection>();
		Vector3[] worldCorners = new Vector3[4];
		Vector3[] localCorners = new Vector3[4];
		Vector3[] junctionCorners = new Vector3[4];
		Vector3[] roadCorners = new Vector3[4];
	
		BoxCollider junctionCollider = collider as BoxCollider;
		
		Bounds junctionBounds = new Bounds( junctionCollider.center, junctionCollider.size );
		// The XZ rectangle of the box at local y = 0, four corners, later moved to world space.
		worldCorners[0] = new Vector3( junctionCollider.center.x - junctionCollider.extents.x, 0.0f, junctionCollider.center.z - junctionCollider.extents.z );
		worldCorners[1] = new Vector3( junctionCollider.center.x + junctionCollider.extents.x, 0.0f, junctionCollider.center.z - junctionCollider.extents.z );
		worldCorners[2] = new Vector3( junctionCollider.center.x - junctionCollider.extents.x, 0.0f, junctionCollider.center.z + junctionCollider.extents.z );
		worldCorners[3] = new Vector3( junctionCollider.center.x + junctionCollider.extents.x, 0.0f, junctionCollider.center.z + junctionCollider.extents.z );
		for(int n = 0; n < 4; n++)
			worldCorners[n] = transform.TransformPoint( worldCorners[n] );
		
		RoadAISection[] roadSections = TrafficManager.Get.GetAllRoadSections();
		
		foreach(RoadAISection road in roadSections)
		{
			BoxCollider roadCollider = road.collider as BoxCollider;
			
			Bounds roadBounds = new Bounds( roadCollider.center, roadCollider.size );
			
			Bounds roadBoundsInRoadSpace = new Bounds( Vector3.zero, Vector3.zero );
			for(int n = 0; n < 4; n++)
			{
				localCorners[n] = road.transform.InverseTransformPoint( worldCorners[n] );
				
				if(n == 0)
				{
					// The first corner starts a column 10 units tall, so the flat rectangle has
					// height that can meet the road box.
					Vector3 vWithinRoadBoxHighPoint = new Vector3( localCorners[n].x, localCorners[n].y + 10.0f, localCorners[n].z );
					roadBoundsInRoadSpace.SetMinMax( localCorners[n], vWithinRoadBoxHighPoint );
				}
				else
					roadBoundsInRoadSpace.Encapsulate( localCorners[n] );
			}
			
			if(roadBounds.Intersects( roadBoundsInRoadSpace ))
			{
				roadCorners[0] = new Vector3( roadCollider.center.x - roadCollider.extents.x, 0.0f, roadCollider.center.z - roadCollider.extents.z );
				roadCorners[1] = new Vector3( roadCollider.center.x + roadCollider.extents.x, 0.0f, roadCollider.center.z - roadCollider.extents.z );
				roadCorners[2] = new Vector3( roadCollider.center.x - roadCollider.extents.x, 0.0f, roadCollider.center.z + roadCollider.extents.z );
				roadCorners[3] = new Vector3( roadCollider.center.x + roadCollider.extents.x, 0.0f, roadCollider.center.z + roadCollider.extents.z );
				for(int n = 0; n < 4; n++)
					roadCorners[n] = road.transform.TransformPoint( roadCorners[n] );
				
				Bounds junctionBoundsInJunctionSpace = new Bounds( Vector3.zero, Vector3.zero );
				for(int n = 0; n < 4; n++)
				{
					junctionCorners[n] = transform.InverseTransformPoint( roadCorners[n] );
					
					if(n == 0)
					{
						Vector3 vWithinJunctionBoxHighPoint = new Vector3( junctionCorners[n].x, junctionCorners[n].y + 10.0f, junctionCorners[n].z );
						junctionBoundsInJunctionSpace.SetMinMax( junctionCorners[n], vWithinJunctionBoxHighPoint );
					}
					else
						junctionBoundsInJunctionSpace.Encapsulate( junctionCorners[n] );
				}
				
				if(junctionBounds.Intersects( junctionBoundsInJunctionSpace ))
				{
					aiRoadSections.Add( road );
					
					// Determine which end of the road this junction connects to
					Vector3 vJunctionToRoadCentre = road.transform.position - transform.position;
					
					// ensure that this end of the road connects in different ways in positive/negative directions
					bool bPositiveEnd = !road.GetDriveDirection( vJunctionToRoadCentre );
					
					if(bPositiveEnd)
					{
						// Add this junction to the road sections positive end junction list
						if(road.m_positiveEndJunctions == null)
							road.m_positiveEndJunctions = new RoadAIJunction[1];
						else
						{
							// Arrays grow by one with a copy, and this junction is written into
							// the last slot.
							RoadAIJunction[] oldJunctions = road.m_positiveEndJunctions;
							road.m_positiveEndJunctions = new RoadAIJunction[road.m_positiveEndJunctions.Length + 1];
							for( int i = 0; i < oldJunctions.Length; i++ )
								road.m_positiveEndJunctions[i] = oldJunctions[i];
						}
						
						road.m_positiveEndJunctions[road.m_positiveEndJunctions.Length-1] = this;
					}
					else
					{
						// Add this junction to the road sections negative end junction list
						if(road.m_negativeEndJunctions == null)
							road.m_negativeEndJunctions = new RoadAIJunction[1];
						else
						{
							RoadAIJunction[] oldJunctions = road.m_negativeEndJunctions;
							road.m_negativeEndJunctions = new RoadAIJunction[road.m_negativeEndJunctions.Length + 1];
							for( int i = 0; i < oldJunctions.Length; i++ )
								road.m_negativeEndJunctions[i] = oldJunctions[i];
						}
						
						road.m_negativeEndJunctions[road.m_negativeEndJunctions.Length-1] = this;
					}
				}
			}
		}
		
		m_linkedRoadSections = new RoadAISection[aiRoadSections.Count];
		m_bLinkedRoadEnds = new bool[aiRoadSections.Count];
		for(int n = 0; n < aiRoadSections.Count; n++)
		{
			m_linkedRoadSections[n] = aiRoadSections[n];
			
			Vector3 vJunctionToRoadCentre = aiRoadSections[n].transform.position - transform.position;
			
			// ensure that this end of the road connects in different ways in positive/negative directions
			m_bLinkedRoadEnds[n] = !aiRoadSections[n].GetDriveDirection( vJunctionToRoadCentre );
		}
		
		aiRoadSections.Clear();

		int nTrafficGenElements = 0;
		foreach( RoadAISection aiLink in m_linkedRoadSections )
		{
			if(aiLink.m_nTrafficGenDensity != 0)
				++nTrafficGenElements;
		}
		// Overwrites the inspector value: three linked roads with nonzero traffic density give
		// true, while two give false.
		m_bHasTrafficLights = nTrafficGenElements > 2 ? true : false;
	}

	#endregion
	
	#region Public Functions

	public RoadAISection GetRouteNextRoadSection(RoadAIJunction targetJunction, out bool bOutDriveDirection)
	{
		// A target outside the route table returns null with the direction false.
		if(targetJunction.m_nIndex < 0 || targetJunction.m_nIndex >= m_nJunctionRouteIndex.Length)
		{
			bOutDriveDirection = false;
			return null;
		}
		
		int index = m_nJunctionRouteIndex[targetJunction.m_nIndex];
		if(index < 0)
		{
			// If all links are missing, return null
			bOutDriveDirection = false;
			return null;
		}
		
		RoadAISection roadSection = m_linkedRoadSections[index];
		// Negating the end flag makes GetRouteNextJunction search the end array this junction was
		// not added to, the road's far end.
		bOutDriveDirection = !m_bLinkedRoadEnds[index];
		
		return roadSection;
	}

	public RoadAIJunction GetRouteNextJunction(RoadAIJunction targetJunction)
	{
		bool bOutDriveDirection;
		RoadAISection roadSection = GetRouteNextRoadSection( targetJunction, out bOutDriveDirection );
		
		if(roadSection == null)
			return null;
		
		RoadAIJunction nextJunction = null;
		// Among that end's junctions it keeps the lowest route distance to the target, with the
		// first one winning ties; an empty array returns null.
		if(bOutDriveDirection)
		{
			foreach(RoadAIJunction junction in roadSection.m_positiveEndJunctions)
			{
				if(nextJunction == null)
					nextJunction = junction;
				else
				{
					if(junction.m_fJunctionRouteDistances[targetJunction.m_nIndex] < 
					   nextJunction.m_fJunctionRouteDistances[targetJunction.m_nIndex])
						nextJunction = junction;
				}
			}
		}
		else
		{
			foreach(RoadAIJunction junction in roadSection.m_negativeEndJunctions)
			{
				if(nextJunction == null)
					nextJunction = junction;
				else
				{
					if(junction.m_fJunctionRouteDistances[targetJunction.m_nIndex] < 
					   nextJunction.m_fJunctionRouteDistances[targetJunction.m_nIndex])
						nextJunction = junction;
				}
			}
		}
		
		return nextJunction;
	}
	
	public RoadAISection GetClosestRoad(Vector3 vInPos, out Vector3 vOutPos)
	{
		RoadAISection closestRoad = null;
		// Holds the smallest absolute offset across a road's width (dot with its right normal),
		// not the straight-line distance.
		float fClosestRoadWidthDist = Mathf.Infinity;
		
		// Get road closest in X-Z plane
		foreach(RoadAISection road in m_linkedRoadSections)
		{
			if(road != null)
			{
				// test we are within road width!
				Vector3 dirToPos = vInPos - road.transform.position;
				float fDot = Mathf.Abs( Vector3.Dot( road.GetRightNormal(), dirToPos ) );
				if(fDot < fClosestRoadWidthDist)
				{
					// temporarily set road closest
					closestRoad = road;
					fClosestRoadWidthDist = fDot;
				}
			}
		}
		
		vOutPos = vInPos;
		// A point outside half the width is pulled to the road edge on its own side at the same
		// forward distance: width 8 with offset 6 to the right gives 4. Otherwise, or with no road
		// found, vOutPos equals vInPos.
		if(closestRoad && fClosestRoadWidthDist > closestRoad.GetWidth() * 0.5f)
		{
			Vector3 vDirToRoadPos = vInPos - closestRoad.transform.position;
			
			// Get amount along road we are ...
			float fForwardDist = Vector3.Dot( closestRoad.GetForwardNormal(), vDirToRoadPos );
			float fRoadWidth = closestRoad.GetWidth() * 0.5f * Mathf.Sign( Vector3.Dot( closestRoad.GetRightNormal(), vDirToRoadPos ) );
			
			vOutPos = closestRoad.transform.position + closestRoad.GetForwardNormal() * fForwardDist + closestRoad.GetRightNormal() * fRoadWidth;
		}
		
		return closestRoad;
	}
	
	public RoadAISection GetExitRoadFacing(Vector3 vDirection, out bool bOutDriveDirection, float fDotTolerance = -1.0f)
	{
		int nIndex = -1;
		// Roads must reach this dot; with the default -1 and a unit direction, any road qualifies.
		float fDot = fDotTolerance;
		for(int n = 0; n < m_linkedRoadSections.Length; n++)
		{
			if(m_linkedRoadSections[n] != null)
			{
				float fCheckDot = Vector3.Dot( vDirection, m_linkedRoadSections[n].transform.forward );
				// Roads whose end flag is set have their forward negated before comparing; because
				// of >=, a later road wins a tie.
				if(m_bLinkedRoadEnds[n])
					fCheckDot = -fCheckDot;
				if(fCheckDot >= fDot)
				{
					nIndex = n;
					fDot = fCheckDot;
				}
			}
		}
		
		if(nIndex == -1)
		{
			bOutDriveDirection = false;
			return null;
		}
		
		bOutDriveDirection = !m_bLinkedRoadEnds[nIndex];
		return m_linkedRoadSections[nIndex];
	}
	
	public bool IsPointWithin(Vector3 vWorldPos)
	{
		BoxCollider thisCollider = collider as BoxCollider;
		
		Bounds thisBounds = new Bounds( thisCollider.center, thisCollider.size );
		
		// Converting to local space lets the axis-aligned Contains test follow the box's rotation.
		Vector3 vThisBoundsPosition = transform.InverseTransformPoint( vWorldPos );
		
		return thisBounds.Contains( vThisBoundsPosition );    
	}
	
	#endregion
}
