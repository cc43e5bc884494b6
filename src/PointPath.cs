/*
 * Holds an editable list of world points forming a path, with edits around a selected index and
 * binary save and load under persistentDataPath. Start seeds default points in a line ahead of the
 * object when the array is missing or shorter than m_nNumDefaultPoints. It runs in edit mode too,
 * so seeding happens when the component is set up in the editor. Every edit swaps in a new array
 * instead of resizing in place. Save writes an int count followed by x, y and z floats per point,
 * the layout Load reads back.
 */
using UnityEngine;

[ExecuteInEditMode]

public class PointPath : MonoBehaviour
{
	#region Private Static Data
	
	private const int k_nPathMinPoints = 2;
	/// <summary>
	/// Spacing for seeded and appended points, and the minimum gap AddPoint(Vector3) requires
	/// unless forced.
	/// </summary>
	private const float k_fNewPointDistance = 10.0f;
	
	#endregion
	
	
	#region Public Data Fields
	
	public Vector3[] m_vPathPoints;
	/// <summary>
	/// Index of the point DeletePoint removes and InsertPoint inserts after.
	/// </summary>
	public int m_nSelectedPoint;
	
	public int m_nNumDefaultPoints = k_nPathMinPoints;
	
	// Set to true to make the AI loop along the path
	public bool m_bRepeatingPath;
	
	#endregion
	
	
	#region Unity Functions
	
	void Start()
	{
		if(m_nNumDefaultPoints > 0)
		{
			if(m_vPathPoints == null || m_vPathPoints.Length < m_nNumDefaultPoints)
			{
				m_vPathPoints = new Vector3[m_nNumDefaultPoints];
				
				for(int n = 0; n < m_vPathPoints.Length; n++)
				{
					// n = 0 lands 10 units ahead and n = 1 lands 20 units ahead, so no seeded
					// point sits on the object itself.
					m_vPathPoints[n] = transform.position + transform.forward * (float)(n + 1) * k_fNewPointDistance;
				}
			}
		}
	}
	
	#endregion
	
	
	#region Public Functions
	
	public void AddPoint()
	{
		Vector3[] vNewPoints = new Vector3[m_vPathPoints.Length + 1];
		for(int n = 0; n < m_vPathPoints.Length; n++)
			vNewPoints[n] = m_vPathPoints[n];
		
		m_vPathPoints = vNewPoints;
		
		// Extends the last segment by 10 units: (0,0,0),(0,0,5) gains (0,0,15). The path must
		// already hold at least two points.
		Vector3 vKeptPathDirection = m_vPathPoints[m_vPathPoints.Length-2] - m_vPathPoints[m_vPathPoints.Length-3];
		m_vPathPoints[m_vPathPoints.Length-1] = m_vPathPoints[m_vPathPoints.Length-2] + vKeptPathDirection.normalized * k_fNewPointDistance;
	}

	public bool AddPoint(Vector3 vPoint, bool bForce = false)
	{
		// The first point is accepted without any distance check.
		if(m_vPathPoints == null || m_vPathPoints.Length == 0)
		{
			m_vPathPoints = new Vector3[1];
			m_vPathPoints[0] = vPoint;
			return true;
		}

		if(!bForce)
		{
			Vector3 vDistanceToPathEnd = vPoint - m_vPathPoints[m_vPathPoints.Length-1];
			// A point within 10 units of the current end is rejected and the array is left
			// unchanged.
			if(vDistanceToPathEnd.sqrMagnitude < k_fNewPointDistance * k_fNewPointDistance)
				return false;
		}

		Vector3[] vNewPoints = new Vector3[m_vPathPoints.Length + 1];
		for(int n = 0; n < m_vPathPoints.Length; n++)
			vNewPoints[n] = m_vPathPoints[n];

		m_vPathPoints = vNewPoints;

		m_vPathPoints[m_vPathPoints.Length-1] = vPoint;
		
		return true;
	}

	public void DeletePoint()
	{
		// Deletion never takes the path below two points.
		if(m_vPathPoints.Length <= k_nPathMinPoints)
			return;
		
		Vector3[] vNewPoints = new Vector3[m_vPathPoints.Length - 1];
		for(int n = 0; n < vNewPoints.Length; n++)
		{
			// Slots before the selection copy across; later ones shift down. With four points and
			// selection 1, the result holds old points 0, 2 and 3.
			if(n < m_nSelectedPoint)
				vNewPoints[n] = m_vPathPoints[n];
			else
				vNewPoints[n] = m_vPathPoints[n + 1];
		}
				
		m_vPathPoints = vNewPoints;
	}
	
	public void InsertPoint()
	{
		if(m_nSelectedPoint >= m_vPathPoints.Length - 1)
		{
			// At or past the last point, inserting becomes an append after the last point.
			m_nSelectedPoint = m_vPathPoints.Length - 1;
			AddPoint();
			return;
		}
		
		Vector3[] vNewPoints = new Vector3[m_vPathPoints.Length + 1];
		// With selection 1 of four, slots 0 and 1 copy, slot 2 stays zero, and old points 2 and 3
		// move to slots 3 and 4.
		for(int n = 0; n <= m_nSelectedPoint; n++)
			vNewPoints[n] = m_vPathPoints[n];
		
		for(int n = m_nSelectedPoint + 1; n < m_vPathPoints.Length; n++)
			vNewPoints[n + 1] = m_vPathPoints[n];
		
		m_vPathPoints = vNewPoints;	
		
		// Set inserted point so mid way between
		Vector3 vMidWayDistance = m_vPathPoints[m_nSelectedPoint + 2] - m_vPathPoints[m_nSelectedPoint];
		// The old successor now sits at selection plus two, so the new point lands halfway along
		// that segment.
		m_vPathPoints[m_nSelectedPoint + 1] = m_vPathPoints[m_nSelectedPoint] + vMidWayDistance * 0.5f;
	}
	
	public bool Load(string sFilename)
	{
        string sFullFilename = Application.persistentDataPath + "/" + sFilename;
		
		// A missing file returns false with the points unchanged.
		if (!System.IO.File.Exists(sFullFilename))
			return false;
		
		System.IO.FileStream fileStream = System.IO.File.OpenRead(sFullFilename); // open my file
        System.IO.BinaryReader reader = new System.IO.BinaryReader(fileStream); // my reader
		
		int nNumPoints = reader.ReadInt32();
		// The stored count alone sizes the new array.
		m_vPathPoints = new Vector3[nNumPoints];
		for(int n = 0; n < m_vPathPoints.Length; n++)
		{
			m_vPathPoints[n].x = reader.ReadSingle();
			m_vPathPoints[n].y = reader.ReadSingle();
			m_vPathPoints[n].z = reader.ReadSingle();
		}
		

        reader.Close();
        fileStream.Close();
		
		return true;
	}
	
	public bool Save(string sFilename)
	{
		string sFullFilename = Application.persistentDataPath + "/" + sFilename;
        // File.Create replaces any existing file of that name.
        System.IO.FileStream fileStream = System.IO.File.Create(sFullFilename); // open file
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fileStream); // writer
		
		writer.Write(m_vPathPoints.Length);
		for(int n = 0; n < m_vPathPoints.Length; n++)
		{
			writer.Write(m_vPathPoints[n].x);
			writer.Write(m_vPathPoints[n].y);
			writer.Write(m_vPathPoints[n].z);
		}
		writer.Close();
        fileStream.Close();
		
		return true;
	}
	
	#endregion
}
