/*
 * Models one straight road section as a box in the object's own frame. Length runs along forward,
 * width runs across right, and the width is split into equal lanes. Positions are turned into lane
 * indices, lane-centre points and a 0–1 lane factor, and GetLaneFactorLane inverts
 * GetDriveLaneFactor so a vehicle can keep its relative lane on another section. The end junction
 * arrays feed route choice, which weighs the per-section counts that vehicles report through
 * Add/RemoveTrafficVehicle. GenerateTraffic spawns prefabs along the road. CalcDimensions must run
 * before any geometric query, which Awake ensures.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class RoadAISection : MonoBehaviour
{
	/// <summary>
	/// Sets the floor for the gap between evenly generated vehicles and the step between rows in
	/// both queue styles.
	/// </summary>
	private const float k_fMinCarSpacing = 10;

	public int
		m_nNumLanes = 4;
	public bool
		m_bOneWay = false;
	public RoadAIJunction[]
		m_positiveEndJunctions;
	public RoadAIJunction[]
		m_negativeEndJunctions;
	/// <summary>
	/// An empty array makes GenerateTraffic use the manager's prefabs.
	/// </summary>
	public GameObject[]
		m_oTrafficGenPrefabs;
	/// <summary>
	/// k_eNone makes GenerateTraffic fall back to the manager's style.
	/// </summary>
	public TrafficManager.ETrafficGenStyle
		m_eTrafficGenStyle;
	/// <summary>
	/// A negative value means use the manager's density. Zero also excludes this section as a
	/// target in ChooseLeastBusyRoad.
	/// </summary>
	public int
		m_nTrafficGenDensity = -1;

	private float
		m_fRoadWidth;
	private float
		m_fRoadLength;
	private Vector3
		m_vRightNormal;
	private Vector3
		m_vForwardNormal;
	private float
		m_fLaneWidth;
	/// <summary>
	/// Changed only by Add/RemoveTrafficVehicle, so each add needs a matching remove with the same
	/// enabled flag.
	/// </summary>
	private int
		m_nTrafficCount = 0;
	private int
		m_nTrafficDisabledCount = 0;

	// Use this for initialization
	public void Awake()
	{
		// Caches width, length, lane width and axes that every lane query reads.
		CalcDimensions();

		//make road invisible
		Renderer rend = (Renderer)GetComponent<Renderer>();
		rend.enabled = false;
	}

	public void CalcDimensions()
	{
		// Only localScale is applied, so parent scaling does not affect the result. Example:
		// collider x size 1 and scale x 12 give width 12, and with 4 lanes each lane is 3 wide.
		BoxCollider col = collider as BoxCollider;
		m_fRoadWidth  = col.size.x * transform.localScale.x;
		m_fRoadLength = col.size.z * transform.localScale.z;
		m_vRightNormal = transform.right.normalized;
		m_vForwardNormal = transform.forward.normalized;

		// m_nNumLanes must be positive for lane width and every lane calculation.
		m_fLaneWidth = m_fRoadWidth / m_nNumLanes;
	}

	public int GetNumLanes()
	{
		return m_nNumLanes;
	}

	public void GetEndVector(bool bForward, out Vector3 vOutEndVector)
	{
		// Gives an offset from the centre, not a world position. true selects the positive end.
		vOutEndVector = m_vForwardNormal * m_fRoadLength * (bForward ? 0.5f : -0.5f);
	}

	public bool GetPosReachedEnd(Vector3 vInPos, bool bDriveDirection)
	{
		Vector3 vRelPos = (vInPos - transform.position);
		float fFwdDist = Vector3.Dot(m_vForwardNormal, vRelPos);
		if(!bDriveDirection)
		{
			fFwdDist = -fFwdDist;
		}

		// Only the distance along the road counts, so lateral offset is ignored. Any point beyond
		// half the length in the drive direction counts as reached.
		if(fFwdDist >= (m_fRoadLength * 0.5f))
		{
			return true;
		}

		return false;
	}

	public void GetLaneVector(int nLane, out Vector3 vOutLaneVector)
	{
		// Lane centres are measured from the left edge. Example: width 12, 4 lanes, lane 1 gives
		// -6 + 4.5 = -1.5 along right.
		float fRelativeWidth = ((float)nLane + 0.5f) * (float)m_fLaneWidth;
		vOutLaneVector = m_vRightNormal * m_fRoadWidth * -0.5f;
		vOutLaneVector += m_vRightNormal * fRelativeWidth;
	}

	public void GetEndLanePos(bool bForward, int nLane, out Vector3 vOutPos)
	{
		Vector3 vLocalEnd;
		GetEndVector(bForward, out vLocalEnd);
		Vector3 vLaneOffset;
		GetLaneVector(nLane, out vLaneOffset);

		vOutPos = transform.position + vLocalEnd + vLaneOffset;
	}

	public void GetCorrectedLanePos(Vector3 vInPos, int nLane, out Vector3 vOutPos)
	{
		Vector3 vRelPos = (vInPos - transform.position);
		float fFwdDist = Vector3.Dot(m_vForwardNormal, vRelPos);

		// Projects the point onto the centreline, dropping any sideways or vertical offset, then
		// moves it to the lane centre.
		vOutPos  = transform.position + m_vForwardNormal * fFwdDist;
		Vector3 vLaneOffset;
		GetLaneVector(nLane, out vLaneOffset);
		vOutPos += vLaneOffset;
	}

	public bool GetPosLane(Vector3 vInPos, out int nOutLane)
	{
		Vector3 vRelPos = (vInPos - transform.position);
		float fRightDist = Vector3.Dot(m_vRightNormal, vRelPos);
		fRightDist += m_fRoadWidth * 0.5f;
		// A point beside the road returns false with lane 0. Example: width 12 and offset +2 give
		// 8, and 8 / 3 truncates to lane 2.
		if(fRightDist < 0.0f || fRightDist > m_fRoadWidth)
		{
			nOutLane = 0;
			return false;
		}
		else
		{
			nOutLane = (int)(fRightDist / m_fLaneWidth);
			return true;
		}
	}

	public bool GetDriveLaneFactor(Vector3 vInPos, bool bDriveDirection, out float fOutLaneFactor)
	{
		if(m_bOneWay && !bDriveDirection)
		{
			fOutLaneFactor = 0.0f;
			return false;
		}

		int nLane;
		if(GetPosLane(vInPos, out nLane))
		{
			if(!bDriveDirection)
			{
				// Mirrors the index for reverse travel so the factor is measured relative to the
				// driver's heading.
				nLane = m_nNumLanes - nLane - 1;
			}
			// Gives the lane centre as a fraction of the width. Example: 4 lanes, lane 1 gives
			// 0.25 + 0.125 = 0.375. A one-way road halves this, to 0.1875, and right-hand drive
			// shifts it into the upper half, to 0.6875.
			fOutLaneFactor = (float)nLane / (float)m_nNumLanes + 0.5f / (float)m_nNumLanes;

			if(m_bOneWay)
			{
				fOutLaneFactor *= 0.5f;
				if(TrafficManager.Get.m_eDriveSide == TrafficManager.EDriveSide.k_eRightHandDrive)
				{
					fOutLaneFactor += 0.5f;
				}
			}

			return true;
		}
		else
		{
			fOutLaneFactor = 0.0f;
			return false;
		}		
	}

	/// <summary>
	/// Undoes GetDriveLaneFactor. Example: 0.6875 on a one-way right-hand-drive road becomes
	/// 0.1875, then 0.375, and 4 × 0.375 truncates to lane 1. It returns -1 for reverse travel on a
	/// one-way road or for a factor outside 0–1.
	/// </summary>
	public int GetLaneFactorLane(float fLaneFactor, bool bDriveDirection)
	{
		if(m_bOneWay)
		{
			if(!bDriveDirection)
			{
				return -1;
			}

			if(TrafficManager.Get.m_eDriveSide == TrafficManager.EDriveSide.k_eRightHandDrive)
			{
				fLaneFactor -= 0.5f;
			}

			fLaneFactor *= 2.0f;
		}

		if(fLaneFactor < 0.0f || fLaneFactor > 1.0f)
		{
			return -1;
		}

		int nLane = (int)((float)m_nNumLanes * fLaneFactor);
		if(!bDriveDirection)
		{
			nLane = m_nNumLanes - nLane - 1;
		}
		return nLane;
	}

	public bool GetDriveDirection(Vector3 vInVector)
	{
		float fDot = Vector3.Dot(m_vForwardNormal, vInVector);
		// A vector perpendicular to the road gives a dot of zero and counts as the negative
		// direction.
		return fDot > 0.0f;
	}

	public void AddTrafficVehicle(GameObject oVehicle, bool bIsEnabled)
	{
		m_nTrafficCount++;
		if(!bIsEnabled)
		{
			m_nTrafficDisabledCount++;
		}
	}

	public void RemoveTrafficVehicle(GameObject oVehicle, bool bIsEnabled)
	{
		m_nTrafficCount--;
		if(!bIsEnabled)
		{
			m_nTrafficDisabledCount--;
		}
	}

	public int GetTrafficCount()
	{
		return m_nTrafficCount;
	}

	public int GetTrafficDisabledCount()
	{
		return m_nTrafficDisabledCount;
	}

	/// <summary>
	/// Scans the junctions at the chosen end. It skips null entries, sections with density 0, and
	/// one-way sections flagged at that junction. It prefers fewest disabled vehicles, then fewest
	/// total, and breaks full ties with a coin flip. It returns null when a traffic light holds
	/// this road, and returns this when the end array is null.
	/// </summary>
	public RoadAISection ChooseLeastBusyRoad(bool bPositiveEnd, int nMaxDisabledTraffic = 100)
	{
		RoadAISection chosenRoad = null;

		if(bPositiveEnd)
		{
			if(m_positiveEndJunctions == null)
				return this;

			foreach(RoadAIJunction Jct in m_positiveEndJunctions)
			{
				if(Jct != null && Jct.m_linkedRoadSections != null)
				{
					int i = 0;
					foreach(RoadAISection sec in Jct.m_linkedRoadSections)
					{
						if(sec)
						{
							if(sec.m_nTrafficGenDensity != 0)
							{
								// dont choose one way roads if they lead back or dead end this way
								if(!sec.m_bOneWay || !Jct.m_bLinkedRoadEnds[i])
								{
									if(sec == this)
									{
										if(Jct.m_bHasTrafficLights)
										{
											// Works out the light phase. Example: wait 10, time 35
											// and 3 linked sections give phase 3, and 3 % 3 = 0,
											// so only index 0 may go. Any other index returns null
											// at once, discarding candidates already found.
											int nCurrLight = (int)(Time.time / TrafficManager.Get.m_fTrafficLightWaitTime);
											int nCurrRoad = nCurrLight % Jct.m_linkedRoadSections.Length;
											if(nCurrRoad != i)
											{
												return null;
											}
										}
									}
									else
									{
										// The first candidate is taken without the
										// nMaxDisabledTraffic check. That limit only filters later
										// challengers.
										if(chosenRoad == null)
											chosenRoad = sec;
										else if(sec.GetTrafficDisabledCount() < nMaxDisabledTraffic)
										{
											if(sec.GetTrafficDisabledCount() < chosenRoad.GetTrafficDisabledCount())
											{
												chosenRoad = sec;
											}
											else if(sec.GetTrafficDisabledCount() == chosenRoad.GetTrafficDisabledCount())
											{
												if(sec.GetTrafficCount() < chosenRoad.GetTrafficCount())
												{
													chosenRoad = sec;
												}
												else if(sec.GetTrafficCount() == chosenRoad.GetTrafficCount())
												{
													if(Random.value < 0.5f)
													{
														chosenRoad = sec;
													}
												}
											}
										}
									}
								}
							}
						}

						// Increments even for skipped entries so i stays aligned with
						// m_bLinkedRoadEnds and the light phase.
						i++;
					}
				}
			}
		}
		else
		{
			if(m_negativeEndJunctions == null)
				return this;

			foreach(RoadAIJunction Jct in m_negativeEndJunctions)
			{
				if(Jct != null && Jct.m_linkedRoadSections != null)
				{
					int i = 0;
					foreach(RoadAISection sec in Jct.m_linkedRoadSections)
					{
						if(sec)
						{
							if(sec.m_nTrafficGenDensity != 0)
							{
								// dont choose one way roads if they lead back or dead end this way
								if(!sec.m_bOneWay || !Jct.m_bLinkedRoadEnds[i])
								{
									if(sec == this)
									{
										if(Jct.m_bHasTrafficLights)
										{
											float fTotal = (Time.time / TrafficManager.Get.m_fTrafficLightWaitTime);
											// Float modulo then truncation gives the same phase as
											// the positive-end branch for non-negative time.
											int nCurrRoad = (int)(fTotal % Jct.m_linkedRoadSections.Length);
											if(nCurrRoad != i)
											{
												return null;
											}
										}
									}
									else
									{
										if(chosenRoad == null)
											chosenRoad = sec;
										else if(sec.GetTrafficDisabledCount() < nMaxDisabledTraffic)
										{
											if(sec.GetTrafficDisabledCount() < chosenRoad.GetTrafficDisabledCount())
											{
												chosenRoad = sec;
											}
											else if(sec.GetTrafficDisabledCount() == chosenRoad.GetTrafficDisabledCount())
											{
												if(sec.GetTrafficCount() < chosenRoad.GetTrafficCount())
												{
													chosenRoad = sec;
												}
												else if(sec.GetTrafficCount() == chosenRoad.GetTrafficCount())
												{
													if(Random.value < 0.5f)
													{
														chosenRoad = sec;
													}
												}
											}
										}
									}
								}
							}
						}

						i++;
					}
				}
			}
		}

		// there are no possible roads so we choose this road if it is not a oneway road
		if(chosenRoad == null && !m_bOneWay)
		{
			return this;
		}

		// On a one-way road this can be null when nothing qualified.
		return chosenRoad;
	}

	/// <summary>
	/// Invoked from the inspector with the default, so existing traffic for this section is
	/// destroyed first.
	/// </summary>
	[ContextMenu("Generate Traffic")]
	public void GenerateTraffic(bool bDestroyExistingTraffic = true)
	{
		TrafficManager Manager = FindObjectOfType(typeof(TrafficManager)) as TrafficManager;
		if(!Manager)
		{
			return;
		}

		GameObject oTrafficRoot = GameObject.Find(Manager.m_sTrafficGenFolderName);
		if(oTrafficRoot)
		{
			if(bDestroyExistingTraffic)
			{
				var aList = new List<GameObject>();
				foreach(Transform hTransform in oTrafficRoot.transform)
				{
					// Matches the name prefix that GenerateVehicle adds, by substring.
					if(hTransform.name.IndexOf(name) >= 0)
					{
						aList.Add(hTransform.gameObject);
					}
				}

				// Destroys only after enumeration, since destroying children during the transform
				// loop would change the collection being walked.
				foreach(GameObject oGameObject in aList)
				{
					DestroyImmediate(oGameObject);
				}

				aList.Clear();
			}
		}
		else
		{
			oTrafficRoot = new GameObject(Manager.m_sTrafficGenFolderName);
		}

		GameObject[] oTrafficPrefabs = m_oTrafficGenPrefabs.Length == 0 ? Manager.m_oTrafficGenPrefabs : m_oTrafficGenPrefabs;
		int nTrafficDensity = m_nTrafficGenDensity < 0 ? Manager.m_nTrafficGenDensity : m_nTrafficGenDensity;
		TrafficManager.ETrafficGenStyle trafficStyle = m_eTrafficGenStyle == TrafficManager.ETrafficGenStyle.k_eNone ? Manager.m_eTrafficGenStyle : m_eTrafficGenStyle;

		if(oTrafficPrefabs == null || nTrafficDensity <= 0)
		{
			return;
		}

		CalcDimensions();

		// Density 5 gives spacing 20, and density 20 gives 5, which is raised to 10. A 100-long
		// road at spacing 20 yields 5 vehicles.
		float fDiameter = Mathf.Max(100.0f / (float)nTrafficDensity, k_fMinCarSpacing);
		int nQuantity = (int)((float)m_fRoadLength / fDiameter);
		// The sign is passed to GenerateVehicle to pick which half of the lanes faces forward.
		float fDriveDir = Manager.m_eDriveSide == TrafficManager.EDriveSide.k_eRightHandDrive ? 1.0f : -1.0f;
		Vector3 vStartPos;
		GetEndVector(true, out vStartPos);
		vStartPos += transform.position;
		Vector3 vEndPos;
		// Every style measures vehicle positions forward from the negative end.
		GetEndVector(false, out vEndPos);
		vEndPos += transform.position;
	
		if(trafficStyle == TrafficManager.ETrafficGenStyle.k_eEven)
		{
			// Each step advances one spacing. Above 0.66, a vehicle may step back beside the
			// previous one in a different lane, but not twice in a row. Below 0.33, an extra gap
			// is added. The loop stops once past the road length.
			float fCurPos = 0.0f;
			int nPrevLane = -1;
			bool bPrevChange = false;
			for(int i = 0; i < nQuantity; i++)
			{
				// Truncating a float range just short of the lane count gives lanes 0 to
				// m_nNumLanes-1.
				int nLane = (int)Random.Range(0.0f, (float)m_nNumLanes - 0.01f);
				int nPrefab = (int)Random.Range(0.0f, (float)oTrafficPrefabs.Length - 0.01f);

				bool bChangeLane = false;
				float fChange = Random.value;
				if(fChange > 0.66f)
				{
					if(nLane != nPrevLane && nPrevLane != -1 && !bPrevChange)
					{
						fCurPos -= fDiameter;
						bChangeLane = true;
					}
				}
				else if(fChange < 0.33f)
				{
					fCurPos += fDiameter;
				}

				if(fCurPos > m_fRoadLength)
				{
					break;
				}

				fCurPos = Mathf.Clamp(fCurPos, 0.0f, m_fRoadLength);
				Vector3 vPos = vEndPos + transform.forward * fCurPos;
				GenerateVehicle(oTrafficRoot, oTrafficPrefabs[nPrefab], vPos, nLane, fDriveDir);

				fCurPos += fDiameter;
				nPrevLane = nLane;
				bPrevChange = bChangeLane;
			}
		}
		else if(trafficStyle == TrafficManager.ETrafficGenStyle.k_ePositiveQueue)
		{
			// Fills rows from the positive end backwards, one row per spacing step. Example: 4
			// lanes, two-way, right-hand drive use lanes 2 and 3, then the next row 10 back.
			float fPos = m_fRoadLength;
			int nHalfLanes = m_bOneWay ? 0 : Manager.m_eDriveSide == TrafficManager.EDriveSide.k_eRightHandDrive ? m_nNumLanes / 2 : 0;
			int nHalfCount = m_bOneWay ? m_nNumLanes : m_nNumLanes / 2;
			int nHalfPos = 0;
			for(int i = 0; i < nQuantity; i++)
			{
				int nPrefab = (int)Random.Range(0.0f, (float)oTrafficPrefabs.Length - 0.01f);
				Vector3 vPos = vEndPos + transform.forward * fPos;
				GenerateVehicle(oTrafficRoot, oTrafficPrefabs[nPrefab], vPos, nHalfLanes + nHalfPos, fDriveDir);

				nHalfPos++;
				if(nHalfPos >= nHalfCount)
				{
					nHalfPos = 0;
					fPos -= k_fMinCarSpacing;
				}
			}
		}
		else if(trafficStyle == TrafficManager.ETrafficGenStyle.k_eNegativeQueue)
		{
			// A one-way road has no opposite half to queue in.
			if(m_bOneWay)
			{
				return;
			}

			float fPos = 0.0f;
			// The opposite half to the positive queue, filled forward from the negative end.
			int nHalfLanes = Manager.m_eDriveSide == TrafficManager.EDriveSide.k_eRightHandDrive ? 0 : m_nNumLanes / 2;
			int nHalfCount = m_nNumLanes / 2;
			int nHalfPos = 0;
			for(int i = 0; i < nQuantity; i++)
			{
				int nPrefab = (int)Random.Range(0.0f, (float)oTrafficPrefabs.Length - 0.01f);
				Vector3 vPos = vEndPos + transform.forward * fPos;
				GenerateVehicle(oTrafficRoot, oTrafficPrefabs[nPrefab], vPos, nHalfLanes + nHalfPos, fDriveDir);

				nHalfPos++;
				if(nHalfPos >= nHalfCount)
				{
					nHalfPos = 0;
					fPos += k_fMinCarSpacing;
				}
			}
		}
	}

	public void GenerateVehicle(GameObject oRoot, GameObject oPrefab, Vector3 vPos, int nLane, float fDriveSide)
	{
		Vector3 vCorrectedLanePos;
		GetCorrectedLanePos(vPos, nLane, out vCorrectedLanePos);
		// One-way vehicles all face forward. On two-way roads, upper-half lanes face forward times
		// fDriveSide and lower-half lanes the reverse. Example: 4 lanes with right-hand drive put
		// lanes 2 and 3 forward and lanes 0 and 1 backward.
		Vector3 vLaneDir = m_bOneWay ? transform.forward : nLane >= m_nNumLanes / 2 ? transform.forward * fDriveSide : -transform.forward * fDriveSide;
		Quaternion qDir = Quaternion.LookRotation(vLaneDir, Vector3.up);

		GameObject oPrefabInstance = Instantiate(oPrefab, vCorrectedLanePos, qDir) as GameObject;
		// This prefix is what the destroy pass in GenerateTraffic searches for.
		oPrefabInstance.name = name + "_" + oPrefabInstance.name;
		if(oRoot)
		{
			oPrefabInstance.transform.parent = oRoot.transform;
		}

		TrafficAI trafficAI = oPrefabInstance.GetComponent<TrafficAI>();
		if(trafficAI)
		{
			// Gives each generated vehicle a random acceleration between 1 and 2.
			trafficAI.m_fAcceleration = Random.Range(1.0f, 2.0f);
		}
	}

	/// <summary>
	/// Chooses the end junction with the smallest stored route distance, indexed by the target's
	/// m_nIndex. Ties keep the earlier junction, so positive-end junctions win ties. It returns
	/// null if neither enabled end has junctions.
	/// </summary>
	public RoadAIJunction GetRouteNextJunction(RoadAIJunction targetJunction,
	  bool bCheckPositiveEnd = true, bool bCheckNegativeEnd = true)
	{
		RoadAIJunction nextJunction = null;

		if(bCheckPositiveEnd && m_positiveEndJunctions != null)
		{
			foreach(RoadAIJunction curr in m_positiveEndJunctions)
			{
				if(nextJunction == null)
					nextJunction = curr;
				else if(curr.m_fJunctionRouteDistances[targetJunction.m_nIndex]
				  < nextJunction.m_fJunctionRouteDistances[targetJunction.m_nIndex])
					nextJunction = curr;
			}
		}

		if(bCheckNegativeEnd && m_negativeEndJunctions != null)
		{
			foreach(RoadAIJunction curr in m_negativeEndJunctions)
			{
				if(nextJunction == null)
					nextJunction = curr;
				else if(curr.m_fJunctionRouteDistances[targetJunction.m_nIndex]
				  < nextJunction.m_fJunctionRouteDistances[targetJunction.m_nIndex])
					nextJunction = curr;
			}
		}

		return nextJunction;
	}

	public float GetLength()
	{
		return m_fRoadLength;
	}

	public float GetWidth()
	{
		return m_fRoadWidth;
	}

	public Vector3 GetRightNormal()
	{
		return m_vRightNormal;
	}

	public Vector3 GetForwardNormal()
	{
		return m_vForwardNormal;
	}
}
