using UnityEngine;

/** make the blob shadows stick to the ground, even if on a moving (e.g. animating) platform **/

public class BlobShadowController : MonoBehaviour
{
    const float k_fHeightEpsilon = 0.001f;
    const float m_fGroundOffset = 0.05f;
    const float k_fMinShadowScale = 0.5f;

    Vector3 m_vWorldForward;
    Vector3 m_vOriginalScale;
    bool m_bIsOnGround = false;

	void Start ()
    {
        m_vWorldForward = transform.forward;
        m_vOriginalScale = transform.localScale;
    }

    float OuterClamp(float fValue, float fMin, float fMax)
    {
        // Values outside (min, max) pass through; inside ones snap to the nearer bound, e.g. 0.2
        // in (-0.5, 0.5) becomes 0.5 and -0.1 becomes -0.5.
        if (fValue <= fMin || fValue >= fMax)
            return fValue;

        float fDeltaMin = fValue - fMin;
        float fDeltaMax = fMax - fValue;

        if (fDeltaMin < fDeltaMax)
            return fMin;
        return fMax;
    }


    void LateUpdate()
    {
        // Counts as grounded only when the parent sits on the road height and is level, both
        // within 0.001.
        bool bIsOnGround = (Mathf.Abs(transform.parent.position.y - LevelManager.GetRoadHeight()) < k_fHeightEpsilon);
        bIsOnGround &= (Mathf.Abs(transform.parent.forward.y) < k_fHeightEpsilon);
        
        // skip this expensve operation if the object hasn't changed
        if (bIsOnGround && m_bIsOnGround)
            return;

        // make the shadow stick to the ground
		transform.position = new Vector3(
			transform.parent.position.x, 
			LevelManager.GetRoadHeight() + m_fGroundOffset, 
			transform.parent.position.z);
		
        // make sure shadow stays directly under the object as it rotates
        Vector3 parentForward = transform.parent.forward;
        // A parent facing straight up or down has no horizontal heading, so the last known forward
        // is reused to avoid a zero look direction.
        if (parentForward.x == 0 && parentForward.z == 0)
            transform.rotation = Quaternion.LookRotation(m_vWorldForward, Vector3.up);
        else
        {
            parentForward.y = 0;
		    transform.rotation = Quaternion.LookRotation(parentForward, Vector3.up);
        }

        // manage the shadow's scale, based on the objects scale
		Vector3 vScale;

        // Each axis scale is at least half the original in size; a negative dot product mirrors
        // that axis.
        vScale.x = OuterClamp(Vector3.Dot(transform.right, transform.parent.right), -k_fMinShadowScale, k_fMinShadowScale);
        vScale.y = OuterClamp(Vector3.Dot(transform.up, transform.parent.up), -k_fMinShadowScale, k_fMinShadowScale);
        vScale.z = OuterClamp(Vector3.Dot(transform.forward, transform.parent.forward), -k_fMinShadowScale, k_fMinShadowScale);

        transform.localScale = Vector3.Scale(vScale, m_vOriginalScale);

        m_vWorldForward = transform.forward;
        m_bIsOnGround = bIsOnGround;
	}
}
