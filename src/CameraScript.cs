/*
 * Moves a camera rig in LateUpdate so that it follows one target from above and behind, or the
 * midpoint of two targets in two-player mode, with capped movement speed, capped turn speed and an
 * eased field of view. While a cutscene drives the main camera and that camera is parented to this
 * rig, the rig instead takes on the camera's animated world pose and the camera is put back to its
 * resting local pose. Awake reads the level camera's field of view and adds a looping audio
 * source. Start caches the camera's resting local transform, which the cutscene branch inverts.
 */
using UnityEngine;

[RequireComponent(typeof(PauseMenu))]
public class CameraScript : MonoBehaviour
{
	/// <summary>
	/// The minimum height is used for single-target following and Snap; two-player mode blends from
	/// the minimum to the maximum.
	/// </summary>
	public float m_fMinHeightAboveTarget = 40.0f;
	public float m_fMaxHeightAboveTarget = 60.0f;
	/// <summary>
	/// The distance between the two players at which the camera reaches the maximum height.
	/// </summary>
	public float m_fTwoPlayerMaxDistance = 50.0f;
	/// <summary>
	/// The follow step moves the camera toward DesiredCameraPos until it is this far away, then
	/// clamps the distance between the min and max values below.
	/// </summary>
	public float m_fDistBehindTarget = 20.0f;
	public float m_fMaxDistance = 20.0f;
	public float m_fMinDistance = 15.0f;
    /// <summary>
    /// Overwritten in Awake with the level camera's current field of view, so the inspector value
    /// has no effect until something sets it again.
    /// </summary>
    public float m_fTargetFOV = 25.0f;
	public bool m_bFixedAngle = false;
	/// <summary>
	/// Applied along the target's own right, up and forward axes, so the offset turns with the
	/// target.
	/// </summary>
	public Vector3 m_vLocalTargetOffset = Vector3.zero;
	public float m_fMaxSpeed = 30.0f;
    public float m_fMaxRotationSpeed = 90.0f;
    public float m_fFOVSpeed = 10.0f;
	public Transform m_tTarget = null;
	public Transform m_tTarget2 = null;
    [System.NonSerialized]
    public float m_fDefaultFOV = 25.0f;
    public AudioClip m_chopperSound;
    public float m_fChopperVolume = 1f;
    [System.NonSerialized]
    public bool m_bIgnoreTimeScale = false;
    private bool m_soundsPlayedHack = false;
    /// <summary>
    /// Only read in Awake to size the smoothing buffer; changing it later does not resize the
    /// buffer.
    /// </summary>
    public int m_iSmoothAmount = 10;
    public bool m_bUseCameraSmoothing = false;


    private Vector3 m_vCameraLocalPos = new Vector3();
    private Quaternion m_qCameraLocalRot = new Quaternion();
    private Vector3 m_vCameraLocalScale = new Vector3();
    /// <summary>
    /// The camera's resting local transform, and its inverse used to recover the rig pose from the
    /// camera's world pose during cutscenes.
    /// </summary>
    private Matrix4x4 m_cameraLocalMatrix = new Matrix4x4();
    private Matrix4x4 m_inverseCameraLocalMatrix = new Matrix4x4();

    /// <summary>
    /// A ring buffer of recent target positions, averaged when camera smoothing is on; m_iArrayID
    /// is the slot last written.
    /// </summary>
    private Vector3[] m_vTargetPosArray;
    private int m_iArrayID;

    private AudioSource m_chopperAudio;
    /// <summary>
    /// The camera is never left lower than this many units above the target position.
    /// </summary>
    private const float k_fMinHeightCap = 10.0f;

    /// <summary>
    /// A push-back closer than this to straight backward gets skewed; see the minimum-distance
    /// branch in LateUpdate.
    /// </summary>
    private const float k_fPushBackDotThreshold = 0.9f;
    private const float k_fPushBackSkewAngle = 10.0f;

	void Awake()
	{
        m_fDefaultFOV = LevelManager.GetCamera().fieldOfView;
        m_fTargetFOV = m_fDefaultFOV;
        m_chopperAudio = gameObject.AddComponent<AudioSource>();
        m_chopperAudio.loop = true;
        m_chopperAudio.playOnAwake = true;
        m_chopperAudio.clip = m_chopperSound;
        m_chopperAudio.volume = m_fChopperVolume;
        m_chopperAudio.minDistance = 100;
        m_chopperAudio.maxDistance = 1000;
        // Slots start at Vector3.zero, which the smoothing loop treats as not yet written.
        m_vTargetPosArray = new Vector3[m_iSmoothAmount];
	}

    void Start()
    {
        if (!m_soundsPlayedHack) {
            m_chopperAudio.Play();
            m_soundsPlayedHack = true;
        }

        m_vCameraLocalPos = LevelManager.GetCameraTransform().localPosition;
        m_qCameraLocalRot = LevelManager.GetCameraTransform().localRotation;
        m_vCameraLocalScale = LevelManager.GetCameraTransform().localScale;
        // Must run before any cutscene frame, since LateUpdate multiplies by the inverse of this
        // matrix.
        m_cameraLocalMatrix = Matrix4x4.TRS(m_vCameraLocalPos, m_qCameraLocalRot, m_vCameraLocalScale);
        m_inverseCameraLocalMatrix = m_cameraLocalMatrix.inverse;
    }

	public void Snap()
	{
		// Places the rig instantly, with no speed limits, smoothing or two-player handling:
		// minimum height above the offset target, the behind distance along the target's forward,
		// and looking at the target.
		Vector3 TargetPos = m_tTarget.position + (m_vLocalTargetOffset.x * m_tTarget.right) + (m_vLocalTargetOffset.y * m_tTarget.up) + (m_vLocalTargetOffset.z * m_tTarget.forward);
		Vector3 DesiredCameraPos = TargetPos + Vector3.up * m_fMinHeightAboveTarget;
		float fTargetDistBehind = m_fDistBehindTarget;
		transform.position = DesiredCameraPos - m_tTarget.forward * fTargetDistBehind;
		transform.LookAt(TargetPos);
	}

	public void LateUpdate()
	{
        float fDeltaTime = Time.deltaTime;
        if (m_bIgnoreTimeScale) {
            fDeltaTime = LevelManager.DeltaRealTime;
        }
        
        m_chopperAudio.pitch = LevelManager.GetAudioPitch();

        Vector3 TargetPos, DesiredCameraPos;
        float fTargetDistBehind, fTargetMaxDistance, fTargetMinDistance;

        // Only when a cutscene controls the main camera and the camera is a direct child of this
        // rig. Solving world = rig × local for the rig gives camera world × inverse(resting
        // local).
        if (LevelManager.Get.IsCutsceneControlling(LevelManager.GetCamera().gameObject) && LevelManager.GetCamera().gameObject.transform.parent == transform) {
            Matrix4x4 mainCameraCurrentMatrix = LevelManager.GetCameraTransform().localToWorldMatrix;
            Matrix4x4 result = mainCameraCurrentMatrix * m_inverseCameraLocalMatrix;

            Vector4 mPos = result.GetColumn(3);
            // Column 2 of the matrix is the forward axis and column 1 the up axis, which rebuild
            // the rig's rotation.
            Vector3 mLookAt = new Vector3(result.GetColumn(2).x, result.GetColumn(2).y, result.GetColumn(2).z);
            Vector3 mUp = new Vector3(result.GetColumn(1).x, result.GetColumn(1).y, result.GetColumn(1).z);
            Quaternion mRot = Quaternion.LookRotation(mLookAt, mUp);

            transform.position = new Vector3(mPos.x, mPos.y, mPos.z);
            transform.rotation = mRot;

            // Putting the child back to its resting pose keeps the camera's world pose the same,
            // because the rig now carries the cutscene motion. This branch returns before the FOV
            // update.
            LevelManager.GetCameraTransform().localPosition = m_vCameraLocalPos;
            LevelManager.GetCameraTransform().localRotation = m_qCameraLocalRot;
            LevelManager.GetCameraTransform().localScale = m_vCameraLocalScale;

            return;
        }
        else {

            // Without a target, with a zero frame time, or while a cutscene drives the rig itself,
            // nothing moves and the FOV is not updated either.
            if (!m_tTarget || fDeltaTime == 0.0f || LevelManager.Get.IsCutsceneControlling(gameObject)) {
                return;
            }

            // The rig's forward flattened onto the ground plane; the push-back branch uses it.
            Vector3 vForward = transform.forward;
            vForward.y = 0.0f;
            vForward.Normalize();

            if (GameManager.Get.In2PlayerMode && m_tTarget2 && m_tTarget2.gameObject.active) {
                Vector3 VecBetweenPlayers = m_tTarget2.position - m_tTarget.position;
                float fDistBetweenPlayers = VecBetweenPlayers.magnitude;
                // Example with the defaults: players 25 apart give a ratio of 25/50 = 0.5, so the
                // height is lerp(40, 60, 0.5) = 50; beyond 50 apart the height stays at 60.
                float fHeightRatio = Mathf.Min(fDistBetweenPlayers / m_fTwoPlayerMaxDistance, 1.0f);
                float fTargetHeight = Mathf.Lerp(m_fMinHeightAboveTarget, m_fMaxHeightAboveTarget, fHeightRatio);
                
                TargetPos = (m_tTarget.position + m_tTarget2.position) * 0.5f;

                DesiredCameraPos = TargetPos + Vector3.up * fTargetHeight;
                // With all distances zero, the camera heads straight for the point above the
                // midpoint and the push-back branch never runs.
                fTargetDistBehind = 0.0f;
                fTargetMaxDistance = 0.0f;
                fTargetMinDistance = 0.0f;
            }
            else {
                TargetPos = m_tTarget.position + (m_vLocalTargetOffset.x * m_tTarget.right) + (m_vLocalTargetOffset.y * m_tTarget.up) + (m_vLocalTargetOffset.z * m_tTarget.forward);



                if (m_bUseCameraSmoothing) {
                    Vector3 totalPos = Vector3.zero;

                    // The index advances before the write, so the first sample goes into slot 1,
                    // wrapping from the last slot to 0.
                    if (m_iArrayID == m_vTargetPosArray.Length - 1) {
                        m_iArrayID = 0;
                    }
                    else {
                        m_iArrayID += 1;
                    }

                    m_vTargetPosArray[m_iArrayID] = TargetPos;

                    for (int i = 0; i < m_vTargetPosArray.Length; i++) {
                        // Unwritten slots count as the current position. With 10 slots after 3
                        // frames, 7 of the 10 terms equal this frame's position, so early averages
                        // lean toward it.
                        if (m_vTargetPosArray[i] == Vector3.zero) {
                            totalPos += TargetPos;
                        }
                        else {
                            totalPos += m_vTargetPosArray[i];
                        }
                    }
                    totalPos = totalPos / m_vTargetPosArray.Length;

                    TargetPos = totalPos;
                }


                DesiredCameraPos = TargetPos + Vector3.up * m_fMinHeightAboveTarget;
                fTargetDistBehind = m_fDistBehindTarget;
                fTargetMaxDistance = m_fMaxDistance;
                fTargetMinDistance = m_fMinDistance;
            }


            if (m_bFixedAngle) {
                // Fixed-angle mode offsets along world -Z rather than the target's forward, then
                // looks straight at the target with no turn limit.
                transform.position = DesiredCameraPos - Vector3.forward * fTargetDistBehind;
                transform.LookAt(TargetPos);
            }
            else {
                Vector3 VecToTarget = DesiredCameraPos - transform.position;
                float fDistToTarget = VecToTarget.magnitude;
                // Example: distance 30, behind 20, max speed 30, delta 0.1 gives a step of min(10,
                // 3, 30 − 15) = 3, leaving 27, which is then clamped to the max distance of 20.
                if (fDistToTarget > fTargetDistBehind) {
                    float fSpeedRemainder = fDistToTarget - fTargetDistBehind;
                    float fMaxDist = m_fMaxSpeed * fDeltaTime;
                    fSpeedRemainder = Mathf.Min(fSpeedRemainder, fMaxDist);
                    // Also stops the step from bringing the camera closer than the minimum
                    // distance.
                    fSpeedRemainder = Mathf.Min(fSpeedRemainder, fDistToTarget - fTargetMinDistance);
                    VecToTarget = VecToTarget / fDistToTarget * fSpeedRemainder;
                    transform.position += VecToTarget;
                    VecToTarget = DesiredCameraPos - transform.position;
                    fDistToTarget = VecToTarget.magnitude;
                    if (fDistToTarget > fTargetMaxDistance) {
                        transform.position = DesiredCameraPos - VecToTarget / fDistToTarget * fTargetMaxDistance;
                    }
                }
                else if (fDistToTarget > 0.0f && fDistToTarget < fTargetMinDistance) {
                    // Negative amount: the camera backs away from the desired point by at most max
                    // speed × delta per frame.
                    float fNegSpeedRemainder = fDistToTarget - fTargetMinDistance;
                    float fMaxDist = -m_fMaxSpeed * fDeltaTime;
                    fNegSpeedRemainder = Mathf.Max(fNegSpeedRemainder, fMaxDist);
                    VecToTarget = VecToTarget / fDistToTarget * fNegSpeedRemainder;
                    float fDotWithForward = Vector3.Dot(vForward, VecToTarget);
                    // The vector's length is |fNegSpeedRemainder|, so this holds when it lies
                    // within about 26° (cos = 0.9) of the flat backward direction; it is then
                    // rotated 10° about world up to move the camera off that line.
                    if (fDotWithForward < fNegSpeedRemainder * k_fPushBackDotThreshold) {
                        VecToTarget = Quaternion.Euler(0.0f, k_fPushBackSkewAngle, 0.0f) * VecToTarget;
                    }
                    transform.position += VecToTarget;
                }

                // Example: target at y 0 and camera at y 6 gives a gap of 6, below 10, so the
                // camera is lifted to y 10.
                if (transform.position.y - TargetPos.y < k_fMinHeightCap) {
                    Vector3 TempPos = transform.position;
                    TempPos.y = TargetPos.y + k_fMinHeightCap;
                    transform.position = TempPos;
                }

                Quaternion StartRotation = transform.rotation;
                Quaternion WantedRotation = Quaternion.LookRotation(TargetPos - transform.position, Vector3.up);

                float fAngleToTurn = Quaternion.Angle(transform.rotation, WantedRotation);
                float fMaxTurnThisFrame = m_fMaxRotationSpeed * fDeltaTime;
                // Limits the turn to max rotation speed × delta. Example: 90°/s × 0.02 s = 1.8°
                // against a 9° gap gives alpha 0.2; gaps under 1.8° finish this frame.
                float fSlerpAlpha = Mathf.Min(fMaxTurnThisFrame / fAngleToTurn, 1.0f);
                transform.rotation = Quaternion.Slerp(StartRotation, WantedRotation, fSlerpAlpha);
            }
        }

		// Update FOV
		float fFOVDiff = m_fTargetFOV - LevelManager.GetCamera().fieldOfView;
		if (fFOVDiff != 0.0f)
		{
			// Example: target 30, current 25, speed 10, delta 0.1 changes the FOV by +1 this
			// frame.
			float fClampedDiff = Mathf.Clamp(fFOVDiff, -m_fFOVSpeed * fDeltaTime, m_fFOVSpeed * fDeltaTime);
            LevelManager.GetCamera().fieldOfView += fClampedDiff;
		}
	}
}
