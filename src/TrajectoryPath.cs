using UnityEngine;
using System.Collections.Generic;

// The path the car is steered along: world points on the car's ground plane, kept as a ribbon mesh
// for the renderer. Steer is a yaw in degrees (positive = right), for the car's angle-based steering.
public class TrajectoryPath : MonoBehaviour
{
	public enum EThrottleMode
	{
		k_eNone,
		k_eFullThrottle,
		k_eTargetDistance,
	}

	private const int k_nBezierSegments = 16;
	private const float k_fMinPointSpacing = 0.5f;
	private const float k_fPassedRadius = 2.0f;
	private const float k_fHandbrakeAngle = 90.0f;
	private const float k_fHalfWidth = 1.0f;
	private const float k_fScrollSpeed = 1.0f;

	public bool m_bDrawPath = false;
	public bool m_bAnimatePath = false;
	public EThrottleMode m_eThrottleMode = EThrottleMode.k_eTargetDistance;
	public float m_fMaxThrottlePathLength = 20.0f;

	private List<Vector3> m_lvPoints = new List<Vector3>();
	private MeshFilter m_meshFilter;
	private Renderer m_renderer;
	private float m_fUVScroll = 0.0f;

	private void Awake()
	{
		m_meshFilter = GetComponent<MeshFilter>();
		if (m_meshFilter == null)
		{
			m_meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		m_renderer = GetComponent<MeshRenderer>();
		if (m_renderer == null)
		{
			m_renderer = gameObject.AddComponent<MeshRenderer>();
		}
	}

	private void LateUpdate()
	{
		if (m_bAnimatePath)
		{
			m_fUVScroll -= Time.deltaTime * k_fScrollSpeed;
		}
		UpdateMesh();
	}

	// A drawn path starts fDistInFront along the car's heading.
	public void NewPathFromCar(Vector3 vPoint, float fDistInFront)
	{
		m_lvPoints.Clear();
		m_lvPoints.Add(transform.position + Heading() * fDistInFront);
		AddPathPoint(vPoint);
	}

	public void AddPathPoint(Vector3 vPoint)
	{
		if (m_lvPoints.Count == 0 || Flat(vPoint - m_lvPoints[m_lvPoints.Count - 1]).sqrMagnitude >= k_fMinPointSpacing * k_fMinPointSpacing)
		{
			m_lvPoints.Add(vPoint);
		}
	}

	// Leaves the car fDistInFront ahead of it, along its heading, and curves to the target.
	public void NewBezierPathFromCar(Vector3 vTarget, float fDistInFront)
	{
		Vector3 vHeading = Heading();
		Vector3 vStart = transform.position + vHeading * fDistInFront;
		float fHandle = Flat(vTarget - vStart).magnitude * 0.5f;
		SetBezier(vStart, vStart + vHeading * fHandle, vTarget, vTarget);
	}

	// Curves from the point to fDistBehind behind the car, arriving along its heading (a tail).
	public void NewBezierPathToCar(Vector3 vFrom, float fDistBehind)
	{
		Vector3 vHeading = Heading();
		Vector3 vEnd = transform.position - vHeading * fDistBehind;
		float fHandle = Flat(vEnd - vFrom).magnitude * 0.5f;
		SetBezier(vFrom, vFrom, vEnd - vHeading * fHandle, vEnd);
	}

	public void EatPath()
	{
		m_lvPoints.RemoveRange(0, FirstPointAhead(m_lvPoints, transform.position));
	}

	public void ClearPath()
	{
		m_lvPoints.Clear();
	}

	// bSteerToEnd aims at the path's end rather than its next point (for paths rebuilt from the car
	// each frame); bReverse mirrors the path through the car, so the car drives away from a tail.
	public void GetControlsToFollowPath(out float fThrottle, out float fSteer, out bool bHandbrake, bool bSteerToEnd, bool bReverse)
	{
		fThrottle = 0.0f;
		fSteer = 0.0f;
		bHandbrake = false;

		Vector3 vCar = transform.position;
		List<Vector3> lvPath = m_lvPoints;
		if (bReverse)
		{
			lvPath = new List<Vector3>();
			for (int i = m_lvPoints.Count - 1; i >= 0; --i)
			{
				lvPath.Add(vCar * 2.0f - m_lvPoints[i]);
			}
		}

		int nNext = FirstPointAhead(lvPath, vCar);
		if (nNext >= lvPath.Count)
		{
			return;
		}

		Vector3 vForward = Heading();
		Vector3 vToAim = Flat((bSteerToEnd ? lvPath[lvPath.Count - 1] : lvPath[nNext]) - vCar);
		fSteer = Vector3.Angle(vForward, vToAim);
		if (Vector3.Cross(vForward, vToAim).y < 0.0f)
		{
			fSteer = -fSteer;
		}
		bHandbrake = Mathf.Abs(fSteer) > k_fHandbrakeAngle;

		switch (m_eThrottleMode)
		{
		case EThrottleMode.k_eFullThrottle:
			fThrottle = 1.0f;
			break;
		case EThrottleMode.k_eTargetDistance:
			float fLength = Flat(lvPath[nNext] - vCar).magnitude;
			for (int i = nNext + 1; i < lvPath.Count; ++i)
			{
				fLength += Flat(lvPath[i] - lvPath[i - 1]).magnitude;
			}
			fThrottle = Mathf.Clamp01(fLength / m_fMaxThrottlePathLength);
			break;
		}
	}

	// Two vertices a point, a half width either side, in the object's space; v runs along the path.
	public void UpdateMesh()
	{
		Mesh mesh = m_meshFilter.mesh;
		mesh.Clear();
		m_renderer.enabled = m_bDrawPath && m_lvPoints.Count > 1;
		if (!m_renderer.enabled)
		{
			return;
		}

		int nCount = m_lvPoints.Count;
		Vector3[] avVertices = new Vector3[nCount * 2];
		Vector2[] avUV = new Vector2[nCount * 2];
		int[] anTriangles = new int[(nCount - 1) * 6];
		float fLength = 0.0f;
		for (int i = 0; i < nCount; ++i)
		{
			Vector3 vPoint = m_lvPoints[i];
			Vector3 vAlong = Flat(m_lvPoints[Mathf.Min(i + 1, nCount - 1)] - m_lvPoints[Mathf.Max(i - 1, 0)]);
			Vector3 vSide = Vector3.Cross(Vector3.up, vAlong).normalized * k_fHalfWidth;
			if (i > 0)
			{
				fLength += Flat(vPoint - m_lvPoints[i - 1]).magnitude;
			}
			float fV = fLength / (k_fHalfWidth * 2.0f) + m_fUVScroll;
			avVertices[i * 2] = transform.InverseTransformPoint(vPoint - vSide);
			avVertices[i * 2 + 1] = transform.InverseTransformPoint(vPoint + vSide);
			avUV[i * 2] = new Vector2(0.0f, fV);
			avUV[i * 2 + 1] = new Vector2(1.0f, fV);
		}
		for (int i = 0; i < nCount - 1; ++i)
		{
			int nV = i * 2;
			int nT = i * 6;
			anTriangles[nT] = nV;
			anTriangles[nT + 1] = nV + 2;
			anTriangles[nT + 2] = nV + 1;
			anTriangles[nT + 3] = nV + 1;
			anTriangles[nT + 4] = nV + 2;
			anTriangles[nT + 5] = nV + 3;
		}
		mesh.vertices = avVertices;
		mesh.uv = avUV;
		mesh.triangles = anTriangles;
	}

	private void SetBezier(Vector3 vP0, Vector3 vP1, Vector3 vP2, Vector3 vP3)
	{
		m_lvPoints.Clear();
		for (int i = 0; i <= k_nBezierSegments; ++i)
		{
			float fT = (float)i / k_nBezierSegments;
			float fU = 1.0f - fT;
			m_lvPoints.Add(vP0 * (fU * fU * fU) + vP1 * (3.0f * fU * fU * fT) + vP2 * (3.0f * fU * fT * fT) + vP3 * (fT * fT * fT));
		}
	}

	// A point is passed when the car is within the radius of it, or beyond it along the path's next
	// segment; the points before the first one not passed are behind the car.
	private static int FirstPointAhead(List<Vector3> lvPath, Vector3 vCar)
	{
		for (int i = 0; i < lvPath.Count; ++i)
		{
			Vector3 vToCar = Flat(vCar - lvPath[i]);
			bool bPassed = vToCar.sqrMagnitude < k_fPassedRadius * k_fPassedRadius
				|| (i + 1 < lvPath.Count && Vector3.Dot(vToCar, Flat(lvPath[i + 1] - lvPath[i])) > 0.0f);
			if (!bPassed)
			{
				return i;
			}
		}
		return lvPath.Count;
	}

	private Vector3 Heading()
	{
		return Flat(transform.forward).normalized;
	}

	private static Vector3 Flat(Vector3 v)
	{
		v.y = 0.0f;
		return v;
	}
}
