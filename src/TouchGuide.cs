/*
 * Draws a circular touch guide around this object: a touch marker that follows the pointer around
 * a ring of fixed radius, a target ring at a chosen angle, and a mirrored copy of the guide mesh
 * and target ring. Awake creates the copies, sets up their shader values and hides everything.
 * While shown, LateUpdate projects the pointer onto the horizontal plane at this object's height,
 * places the markers, and feeds the pointer and target angles into the guide shaders. Show picks
 * which of the two guides is visible, and Hide turns all of them off.
 */
using UnityEngine;

public class TouchGuide : MonoBehaviour
{
	public GameObject m_oTouchGuideMesh = null;
	public GameObject m_oTouchPoint = null;
	public GameObject m_oTouchPointTouched = null;
	public GameObject m_oTargetRing = null;
	
	public Material m_GuideMaterial = null;
	
	/// <summary>
	/// Radius used for the touch marker, the touched marker and both target rings.
	/// </summary>
	private float m_fTouchPointDistFromCentre = 4.37f;
	
	private Transform TargetRingTransform;
	private Transform TouchPointTouchedTransform;
	private Transform TouchPointTransform;
		
	// Copies
	private Material GuideMaterialCopy;
	private GameObject TargetRingCopy;
	private Transform TargetRingTransformCopy;
	private GameObject TouchGuideCopy;

	// Game guide is hidden at start
	bool bHidden = true;
	
	// Game guide 'Target' angle in degrees.
	float fTargetPositionAngle = 270f;
		
	void Awake ()
	{
		TouchPointTransform			= m_oTouchPoint.transform;
		TouchPointTouchedTransform	= m_oTouchPointTouched.transform;
		TargetRingTransform			= m_oTargetRing.transform;

		// The copy shares the original's parent; its position is overwritten every LateUpdate.
		TargetRingCopy				= GameObject.Instantiate( m_oTargetRing, Vector3.zero, Quaternion.identity ) as GameObject;
		TargetRingCopy.transform.parent = m_oTargetRing.transform.parent;
		TargetRingTransformCopy		= TargetRingCopy.transform;

		TouchGuideCopy	= GameObject.Instantiate( m_oTouchGuideMesh, m_oTouchGuideMesh.transform.position,
													m_oTouchGuideMesh.transform.rotation ) as GameObject;
		// The variable holds the local scale; negating X mirrors the copied guide mesh.
		Vector3	vTouchGuidePos	= TouchGuideCopy.transform.localScale;
		TouchGuideCopy.transform.localScale	= new Vector3( -vTouchGuidePos.x, vTouchGuidePos.y, vTouchGuidePos.z );
		TouchGuideCopy.transform.parent	= m_oTouchGuideMesh.transform.parent;
		
		// Reading renderer.material gives each object its own material instance, so the two guides
		// can be driven separately.
		m_GuideMaterial = m_oTouchGuideMesh.renderer.material;
		GuideMaterialCopy = TouchGuideCopy.renderer.material;
		
		// The fancy shader with effects...
		m_GuideMaterial.SetFloat( "_ThresholdLow", 0.25f);
		// These thresholds are only starting values; LateUpdate rewrites both every frame.
		m_GuideMaterial.SetFloat( "_ThresholdHigh", 0.5f);
		m_GuideMaterial.SetFloat( "_SharpenLow", 10f);
		m_GuideMaterial.SetFloat( "_SharpenHigh", 10f);
		m_GuideMaterial.SetFloat( "_ScrollSpeed", 50f);
		m_GuideMaterial.SetTextureScale("_MainTex", new Vector2(50f, 1));
		
		GuideMaterialCopy.SetFloat( "_ThresholdLow", 0.25f);
		GuideMaterialCopy.SetFloat( "_ThresholdHigh", 0.5f);
		GuideMaterialCopy.SetFloat( "_SharpenLow", 10f);
		GuideMaterialCopy.SetFloat( "_SharpenHigh", 10f);
		GuideMaterialCopy.SetFloat( "_ScrollSpeed", 50f);
		GuideMaterialCopy.SetTextureScale("_MainTex", new Vector2(50f, 1));
		
		// The texture with effects for the user's touch point...
		Material			pTouchPointTouchMaterial = m_oTouchPointTouched.renderer.material;
		pTouchPointTouchMaterial.SetFloat( "_ThresholdLow", 0f );
		pTouchPointTouchMaterial.SetFloat( "_ThresholdHigh", 0f );
		pTouchPointTouchMaterial.SetFloat( "_SharpenLow", 3f );
		pTouchPointTouchMaterial.SetFloat( "_SharpenHigh", 20f );
		pTouchPointTouchMaterial.SetFloat( "_ScrollSpeed", 20f );
		pTouchPointTouchMaterial.SetTextureScale( "_MainTex", new Vector2(1, 1) );

		Hide();
	}
	
	public void SetTargetAngle( float fAngle )
	{
		fTargetPositionAngle = fAngle;
	}
	
	public float GetCurrentAngle()
	{
		// Unsigned angle from +X, made negative when the marker lies toward +Z: a marker at
		// (0,0,1) gives -90.
		Vector3 v = TouchPointTransform.position - transform.position;
		float angle = Vector3.Angle( Vector3.right, v );
		float dz = Vector3.Cross( Vector3.right, v ).y;
		if (dz < 0)
			angle = -angle;

		return angle;
	}
	
	void LateUpdate()
	{
		if( bHidden )	return;				// If we are hidden, don't do anything
		
		if( Input.GetMouseButton( 0 ) )
		{
			// Do a pre-emptive SetActiveRecursively() -  normally done after this is set in LateUpdate()
			TouchPointTouchedTransform.gameObject.SetActiveRecursively( true );
			
			// Moving around the ring
			Vector2	MousePos = Input.mousePosition;

			
			// The near-plane point is pushed along the camera ray by its height above the plane
			// divided by the ray's vertical part, landing at this object's height.
			Vector3 Touch3DHit = LevelManager.GetCamera().ScreenToWorldPoint( new Vector3( MousePos.x, 
										MousePos.y, LevelManager.GetCamera().nearClipPlane ) );
			Vector3 direction = Touch3DHit - LevelManager.GetCameraTransform().position;
			Vector3 normDirection = direction.normalized;
			float fDistFromCamToPlane = ( Touch3DHit.y - transform.position.y ) / Mathf.Abs ( normDirection.y );
			normDirection *= fDistFromCamToPlane;
			Touch3DHit = Touch3DHit + normDirection;
			Vector3 centreToTouch = Touch3DHit - transform.position;
			
			// Only the direction is kept, so the marker sits on the ring however far out the touch
			// is.
			TouchPointTransform.position = transform.position + centreToTouch.normalized * m_fTouchPointDistFromCentre;
			TouchPointTouchedTransform.position = transform.position + centreToTouch.normalized * m_fTouchPointDistFromCentre;
		}
		else
		{
			TouchPointTouchedTransform.gameObject.SetActiveRecursively ( false );
		}
		// Position the target guide
		float fAngle = 0.01745329251994329500f * -fTargetPositionAngle;
		TargetRingTransform.position = new Vector3( 
						transform.position.x + m_fTouchPointDistFromCentre * Mathf.Cos( fAngle ),
						transform.position.y,
						transform.position.z + m_fTouchPointDistFromCentre * Mathf.Sin( fAngle ) );
		// The copy uses the opposite angle, so a 270 target puts it at -Z.
		fAngle = -fAngle;
		TargetRingTransformCopy.position = new Vector3( 
						transform.position.x + m_fTouchPointDistFromCentre * Mathf.Cos( fAngle ),
						transform.position.y,
						transform.position.z + m_fTouchPointDistFromCentre * Mathf.Sin( fAngle ) );
		TargetRingTransformCopy.rotation = Quaternion.identity;
		
		// Change the touch ring shader
		float	fHorizontalOffset = ( GetCurrentAngle() + 180.0f ) / 360.0f ;
		float	fHorizontalOffset2 = ( -fTargetPositionAngle + 180.0f ) / 360.0f ;
		if( fHorizontalOffset2 < 0f || fHorizontalOffset2 > 1f )
			fHorizontalOffset2 = Mathf.Repeat( fHorizontalOffset2, 1f );

		m_GuideMaterial.SetFloat( "_ThresholdHigh", fHorizontalOffset );
		m_GuideMaterial.SetFloat( "_ThresholdLow", fHorizontalOffset2);
		// The mirrored copy takes the complement of the pointer offset.
		GuideMaterialCopy.SetFloat( "_ThresholdHigh", 1f - fHorizontalOffset );
		GuideMaterialCopy.SetFloat( "_ThresholdLow", fHorizontalOffset2);
	}
		
	/// <summary>
	/// By default only the original guide appears; clearing bHidden lets LateUpdate run.
	/// </summary>
	public void Show( bool bShowClockwise = true, bool bShowAntiClock = false )
	{
		m_oTouchPoint.SetActiveRecursively( true );
		m_oTouchPointTouched.SetActiveRecursively( true );
		m_oTargetRing.SetActiveRecursively( bShowClockwise );
		m_oTouchGuideMesh.SetActiveRecursively( bShowClockwise );
		TargetRingCopy.SetActiveRecursively( bShowAntiClock );
		TouchGuideCopy.SetActiveRecursively( bShowAntiClock );
		bHidden = false;
	}
	
	public void Hide()
	{
		m_oTouchGuideMesh.SetActiveRecursively( false );
		m_oTouchPoint.SetActiveRecursively( false );
		m_oTouchPointTouched.SetActiveRecursively( false );
		m_oTargetRing.SetActiveRecursively( false );
		TargetRingCopy.SetActiveRecursively( false );
		TouchGuideCopy.SetActiveRecursively( false );
		TouchPointTouchedTransform.gameObject.SetActiveRecursively( false );
		
		bHidden = true;
	}
}
