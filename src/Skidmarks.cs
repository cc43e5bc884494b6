/*
 * Builds one shared mesh of skid-mark strips around a fixed-size ring buffer of mark sections.
 * AddSkidMark writes each new mark as a left and right vertex pair plus the two triangles joining
 * it to the mark it continues, and returns a mark number the caller passes back to extend the
 * chain. Awake fills every slot with zero-width marks, so the mesh arrays never change size.
 * LateUpdate uploads changed vertex and triangle arrays, and a static counter, reset in
 * OnRenderObject, limits uploads across all instances per frame.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Skidmarks : MonoBehaviour
{
	/// <summary>
	/// Shared by every Skidmarks instance through the static g_nNumMeshUpdates, so at most four
	/// meshes are uploaded between two renders.
	/// </summary>
	private const int k_nMaxMeshUpdatesPerFrame = 4;
	
	/// <summary>
	/// Each instance owns one of these per ring slot; m_nLastMark and m_nNextMark hold mark numbers
	/// as AddSkidMark returns them, reduced modulo m_nMaxMarks to get a slot, with -1 meaning no
	/// link.
	/// </summary>
	private	class	MarkSection
	{
		public float			m_fIntensity;
		public Vector3			m_vPos = Vector3.zero;
		public Vector3			m_vNormal = Vector3.zero;
		public Vector4			m_vTangent = Vector4.zero;
		public Vector3			m_vPosl = Vector3.zero;
		public Vector3			m_vPosr = Vector3.zero;
		public int				m_nLastMark = -1;
		public int				m_nNextMark = -1;
	}
			
	/// <summary>
	/// Must be set before Awake, which halves it on power index 0 (128 becomes 64) and sizes every
	/// array from it.
	/// </summary>
	public int			m_nMaxMarks			= 128;
	public float		m_fMarkWidth 		= 0.275f;
	public float		m_fGroundOffset 	= 0.02f;
	public float		m_fMinDistance 		= 0.5f;
	
	private	BoxCollider				m_boxCollider;
	
	private Transform				m_transform;
	private Mesh					m_mesh;
	/// <summary>
	/// Counts marks ever added and is not wrapped; the slot written is m_nNumMarks % m_nMaxMarks.
	/// </summary>
	private	int						m_nNumMarks;
	private	MarkSection[]			m_skidMarks;
	
	private	bool					m_bUpdated					= false;
	private	Vector3[]				m_vVertices					= null;
	private	Color[]					m_colors					= null;
	private	Vector2[]				m_vUVs						= null;
	private	int[]					m_nTriangles				= null;
	private	bool					m_bRecalculateBounds		= true;		// Don't update bounds when we've got box collider
	
	void Awake()
	{
		m_boxCollider = GetComponent<BoxCollider>();
		m_transform = transform;

		if( GameManager.Get.PlatformPowerIndex == 0 )
		{
			m_nMaxMarks /= 2;
		}

		m_skidMarks = new MarkSection[m_nMaxMarks];
		
		for( int index = 0; index < m_nMaxMarks; index++ )
		{
			m_skidMarks[index] = new MarkSection();
		}

		m_mesh = new Mesh();
		m_mesh.name = name + "Mesh";

		MeshFilter filter = GetComponent<MeshFilter>();
		
		filter.mesh = m_mesh;

		// Two vertices (left, right) and six triangle indices per mark.
		m_vVertices      = new Vector3[m_nMaxMarks*2];
		m_colors         = new Color[m_nMaxMarks*2];
		m_vUVs           = new Vector2[m_nMaxMarks*2];
		m_nTriangles     = new int[m_nMaxMarks*6];

		if( m_boxCollider )
		{
			// Generate skid marks so mesh will always used for generated marks
			for( int index = 0; index < m_nMaxMarks; index++ )
			{
				AddSkidMark( m_transform.TransformPoint( m_boxCollider.center ), Vector3.up, 0.0f, -1 );
					
				m_vUVs[index * 2]		= new Vector2( 0.0f, 0.0f );
				m_vUVs[index * 2 + 1]	= new Vector2( 1.0f, 0.0f ); 
				
				m_colors[index * 2]		= new Color( 0.0f, 0.0f, 0.0f, 1.0f );
				m_colors[index * 2 + 1]	= new Color( 0.0f, 0.0f, 0.0f, 1.0f );
			}
			
			Vector3	xRange	= Vector3.right * m_boxCollider.size.x * 0.5f;
			Vector3 yRange	= Vector3.up * m_boxCollider.size.y * 0.5f;
			Vector3 zRange	= Vector3.forward * m_boxCollider.size.z * 0.5f;

			// The eight box corners are added so the single RecalculateBounds at the end covers
			// the whole box; the count has reached m_nMaxMarks here, so they wrap into slots 0 to
			// 7.
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center - xRange - yRange - zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center + xRange - yRange - zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center - xRange + yRange - zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center + xRange + yRange - zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center - xRange - yRange + zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center + xRange - yRange + zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center - xRange + yRange + zRange ), Vector3.up, 0.0f, -1 );
			AddSkidMark( m_transform.TransformPoint( m_boxCollider.center + xRange + yRange + zRange ), Vector3.up, 0.0f, -1 );
			
			m_bRecalculateBounds = false;
		}
		else
		{
			// Generate skid marks so mesh will always used for generated marks
			for( int index = 0; index < m_nMaxMarks; index++ )
			{
				AddSkidMark( m_transform.position, Vector3.up, 0.0f, -1 );
			}
		}
		
		// Real marks then start overwriting from slot 0, while the pre-filled slots remain as
		// degenerate triangles.
		m_nNumMarks = 0;
		
		m_mesh.Clear();
		m_mesh.vertices	  = m_vVertices;
		m_mesh.colors	  = m_colors;
		m_mesh.uv		  = m_vUVs;
		m_mesh.triangles  = m_nTriangles;

		m_mesh.RecalculateBounds();
	}
	
	public int AddSkidMark( Vector3 vPos, Vector3 vNormal, float fIntensity, int nLastMark )
	{
		// Returns -1 while the collider is disabled (LateUpdate toggles it by camera distance) or
		// for negative intensity; intensity above 1 is clamped to 1.
		if( collider != null && !collider.enabled ) return -1;
		if( fIntensity > 1.0f ) fIntensity = 1.0f;
		if( fIntensity < 0.0f ) return -1;
		
		// Marks are stored in local space and lifted off the surface along the normal by
		// m_fGroundOffset.
		Vector3 pos = m_transform.InverseTransformPoint( vPos );
		Vector3	normal = m_transform.InverseTransformDirection( vNormal );
		pos = pos + normal * m_fGroundOffset;
		
		// The C# remainder keeps the sign, so a nLastMark of -1 stays -1; mark 130 with 128 slots
		// lands in slot 2.
		int	nIndex = m_nNumMarks % m_nMaxMarks;
		int	nLast = nLastMark % m_nMaxMarks;

		MarkSection section = m_skidMarks[nIndex];
		
		// When we continue to hold finger still, we might skip half the circles because too close together
		MarkSection last = section;
		
		if (nLast != -1)
		{
			last = m_skidMarks[nLast];
			// With m_fMinDistance 0.5, a point less than 0.5 units from the previous mark is
			// dropped and the caller keeps the old mark number.
			if ((pos - last.m_vPos).sqrMagnitude < m_fMinDistance*m_fMinDistance)
			{
				return nLastMark;
			}
		}

		// Before reusing this slot, the quad of the mark that followed the overwritten one is
		// collapsed to degenerate triangles so no strip joins it to the new data.
		int nNext = section.m_nNextMark % m_nMaxMarks;

		if( nNext != -1 )
		{
			m_nTriangles[nNext * 6 + 0] = nNext * 2;
			m_nTriangles[nNext * 6 + 2] = nNext * 2 + 1;
			m_nTriangles[nNext * 6 + 1] = nNext * 2;
			
			m_nTriangles[nNext * 6 + 3] = nNext * 2;
			m_nTriangles[nNext * 6 + 5] = nNext * 2 + 1;
			m_nTriangles[nNext * 6 + 4] = nNext * 2 + 1;
		}

		section.m_vPos = pos;
		section.m_vNormal = normal;
		section.m_fIntensity = fIntensity;
		section.m_nLastMark = nLastMark;
		section.m_nNextMark = -1;
		
		if (nLast != -1)
		{
			last = m_skidMarks[nLast];
			last.m_nNextMark = m_nNumMarks;

			Vector3 dir = section.m_vPos - last.m_vPos;
			// Side is perpendicular to both the travel direction and the normal; each edge sits
			// half of m_fMarkWidth from the centre (0.1375 by default).
			Vector3 side = Vector3.Cross(dir, normal).normalized;

			section.m_vPosl = section.m_vPos + side*m_fMarkWidth * 0.5f;
			section.m_vPosr = section.m_vPos - side*m_fMarkWidth * 0.5f;

			section.m_vTangent = new Vector4(side.x, side.y, side.z, 1.0f);

			// The previous mark started a chain, so its vertices were one point; it is widened
			// with this segment's side direction.
			if (last.m_nLastMark == -1)
			{
				last.m_vTangent = section.m_vTangent;
				last.m_vPosl = last.m_vPos + side*m_fMarkWidth * 0.5f;
				last.m_vPosr = last.m_vPos - side*m_fMarkWidth * 0.5f;

				m_vVertices[nLast * 2]	   = last.m_vPosl;
				m_vVertices[nLast * 2 + 1] = last.m_vPosr;
			}
		}
		else
		{
			section.m_vTangent = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
			section.m_vPosl = section.m_vPosr = section.m_vPos;
			// A chain start points its triangles at its own two coincident vertices, making them
			// degenerate.
			nLast = nIndex;
		}

		m_vVertices[nIndex * 2] = section.m_vPosl;
		m_vVertices[nIndex * 2 + 1] = section.m_vPosr;
		
		m_nTriangles[nIndex * 6 + 0] = nLast * 2;
		m_nTriangles[nIndex * 6 + 2] = nLast * 2 + 1;
		m_nTriangles[nIndex * 6 + 1] = nIndex * 2;
		
		m_nTriangles[nIndex * 6 + 3] = nIndex * 2;
		m_nTriangles[nIndex * 6 + 5] = nLast * 2 + 1;
		m_nTriangles[nIndex * 6 + 4] = nIndex * 2 + 1;

		m_nNumMarks++;

		m_bUpdated = true;

		// The absolute number of the mark just written, for the caller to pass as nLastMark next
		// time.
		return m_nNumMarks - 1;
	}

	private void LateUpdate()
	{
		// Nothing runs while time is paused.
		if( Time.timeScale == 0.0f ) return;
		
		if( m_boxCollider )
		{
			Vector3		origin		= LevelManager.Get.GetCameraLookPoint();
			Vector3		xzOrigin	= origin - m_transform.position;
			xzOrigin.y		  = 0;
			float		dist	  = xzOrigin.sqrMagnitude;
			
			float		range = m_boxCollider.size.x + LevelManager.Get.m_fActiveCameraRange;
			
			// Horizontal squared distance is compared with the squared sum of box width and the
			// camera range.
			m_boxCollider.enabled = dist < range*range ? true : false;
		}
		
		if( m_bUpdated == false ) return;
		
		if( Skidmarks.g_nNumMeshUpdates >= k_nMaxMeshUpdatesPerFrame )
		{
			return;
		}
		
		// When the per-frame cap is hit, m_bUpdated stays true and the upload is retried next
		// frame.
		m_mesh.vertices	= m_vVertices;
		m_mesh.triangles = m_nTriangles;
		
		if( m_bRecalculateBounds )
		{
			m_mesh.RecalculateBounds();
		}
		
		m_bUpdated = false;
		Skidmarks.g_nNumMeshUpdates++;
	}
	
	private static int g_nNumMeshUpdates = 0;
	
	void	OnRenderObject()
	{
		// Called per render, this reopens the shared upload budget.
		Skidmarks.g_nNumMeshUpdates = 0;
	}
}
