/*
 * Drives a circular touch tutorial around this object. A touch point on a ring of radius
 * fTouchPointDistFromCentre follows the mouse or touch, projected onto the object's height, and a
 * target ring marks fTargetPositionAngle degrees round from forward. The guide material's
 * _ThresholdLow and _ThresholdHigh are set from those angles as fractions of a full turn. With
 * bMirrorTouchGuide set, Awake also makes an x-flipped copy of the guide mesh and a second ring
 * rotated the opposite way, and both are updated alongside the originals.
 */
using UnityEngine;

public class TutorialGuide : MonoBehaviour 
{
	public GameObject oTouchGuideMesh;
	GameObject oTouchGuideCopy;

	public GameObject oTouchPoint;
	Transform tTouchPointTransform;

	public GameObject oTouchPointTouched;
	Transform tTouchPointTouchedTransform;

	public GameObject oTargetRing;
	Transform tTargetRingTransform;
	GameObject oTargetRingCopy;
	Transform tTargetRingTransformCopy;

	public Material mGuideMaterial;
	Material mGuideMaterialCopy;

	public bool bMirrorTouchGuide;

	/// <summary>
	/// Ring radius shared by the touch points and the target rings.
	/// </summary>
	float fTouchPointDistFromCentre = 4.37f;
	public float fTargetPositionAngle = 270f;

	void Awake()
	{
		tTouchPointTransform = oTouchPoint.transform;
		tTouchPointTouchedTransform = oTouchPointTouched.transform;
		tTargetRingTransform = oTargetRing.transform;
		if (bMirrorTouchGuide)
		{
			oTouchGuideCopy = (GameObject)Instantiate(oTouchGuideMesh, oTouchGuideMesh.transform.position, oTouchGuideMesh.transform.rotation);
			Vector3 vOriginalScale = oTouchGuideCopy.transform.localScale;
			oTouchGuideCopy.transform.localScale = new Vector3(-vOriginalScale.x, vOriginalScale.y, vOriginalScale.z);
			oTouchGuideCopy.transform.parent = oTouchGuideMesh.transform.parent;
			// renderer.material gives the copy its own material instance, so its thresholds are
			// set apart from mGuideMaterial.
			mGuideMaterialCopy = oTouchGuideCopy.renderer.material;

			oTargetRingCopy = (GameObject)Instantiate(oTargetRing, Vector3.zero, Quaternion.identity);
			oTargetRingCopy.transform.parent = oTargetRing.transform.parent;
			tTargetRingTransformCopy = oTargetRingCopy.transform;

			mGuideMaterialCopy.SetFloat("_ThresholdHigh", 0.5f);
			// The value is a fraction of a turn: with the default 270 degrees it is 90/360 = 0.25.
			mGuideMaterialCopy.SetFloat("_ThresholdLow", (360f - fTargetPositionAngle)/360);

			tTargetRingTransformCopy.position = transform.position + transform.forward * fTouchPointDistFromCentre;
			// The negative angle puts the copy's ring on the mirrored side.
			tTargetRingTransformCopy.RotateAround(transform.position, Vector3.up, -fTargetPositionAngle);
		}

		mGuideMaterial.SetFloat("_ThresholdHigh", 0.5f);
		mGuideMaterial.SetFloat("_ThresholdLow", (360f - fTargetPositionAngle)/360);

		tTargetRingTransform.position = transform.position + transform.forward * fTouchPointDistFromCentre;
		tTargetRingTransform.RotateAround(transform.position, Vector3.up, fTargetPositionAngle);

		tTouchPointTouchedTransform.gameObject.SetActiveRecursively(false);
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		if (Input.GetMouseButton(0))
		{
			tTouchPointTouchedTransform.gameObject.SetActiveRecursively(true);
			
			Vector2 mousePos = Input.mousePosition;
			Vector3 touchPos = LevelManager.GetCamera().ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, LevelManager.GetCamera().nearClipPlane));
			Vector3 cameraToPointRay = touchPos - LevelManager.GetCameraTransform().position;
			Vector3 cameraToPointRayNormalized = cameraToPointRay.normalized;
			// Distance along the unit camera ray that drops from the near-plane point to the
			// object's height: a near point at y 10, an object at y 0 and a ray y of -0.5 give 20,
			// and 20 units along the ray lower y by 10.
			float cameraTouchDirAmount = (touchPos.y - transform.position.y)/Mathf.Abs(cameraToPointRayNormalized.y);
			cameraToPointRayNormalized = cameraToPointRayNormalized * cameraTouchDirAmount;
			touchPos = touchPos + cameraToPointRayNormalized;
			Vector3 touchPointToCentreRay = touchPos - transform.position;

			tTouchPointTransform.position = transform.position + touchPointToCentreRay.normalized * fTouchPointDistFromCentre;
			tTouchPointTouchedTransform.position = transform.position + touchPointToCentreRay.normalized * fTouchPointDistFromCentre;

			// The ring is reset to forward before it is rotated, so the rotation does not build up
			// across frames.
			tTargetRingTransform.position = transform.position + transform.forward * fTouchPointDistFromCentre;
			tTargetRingTransform.RotateAround(transform.position, Vector3.up, fTargetPositionAngle);

			Vector3 curTouchPointToCentreVec = tTouchPointTransform.position - transform.position;
			// Vector3.Angle only gives 0 to 180, so points left of transform.right become 360
			// minus that, giving a full-turn angle: a touch straight to the left reads 90 and
			// becomes 270.
			float touchForwardAngle = Vector3.Angle(transform.forward, curTouchPointToCentreVec);
			float positionForwardAngle = 360 - fTargetPositionAngle;
			if (Vector3.Dot(transform.right, curTouchPointToCentreVec) < 0)
			{
				touchForwardAngle = 360 - touchForwardAngle;
			}

			// With the default angle the clamp floor is 1 - 270/360 = 0.25, the same value as
			// _ThresholdLow; a touch at 270 degrees gives 0.75.
			mGuideMaterial.SetFloat("_ThresholdHigh", Mathf.Clamp(touchForwardAngle/360f, 1 - fTargetPositionAngle/360, 1));
			mGuideMaterial.SetFloat("_ThresholdLow", positionForwardAngle/360f);

			if (bMirrorTouchGuide)
			{
				// The mirror uses 1 minus the fraction, so a touch at 270 degrees gives 0.25 on
				// the copy.
				mGuideMaterialCopy.SetFloat("_ThresholdHigh", Mathf.Clamp(1-touchForwardAngle/360f, 1 - fTargetPositionAngle/360, 1));
				mGuideMaterialCopy.SetFloat("_ThresholdLow", positionForwardAngle/360f);

				tTargetRingTransformCopy.position = transform.position + transform.forward * fTouchPointDistFromCentre;
				tTargetRingTransformCopy.RotateAround(transform.position, Vector3.up, -fTargetPositionAngle);
			}
		}
		else
		{
			tTouchPointTouchedTransform.gameObject.SetActiveRecursively(false);
		}
	}
}
