/*
 * Turns taps, clicks and key presses into ram impulses on the car's rigidbody and keeps an
 * on-screen ram plate and hint blob in step with the cooldown. Awake builds the HUD sprites and
 * the tap rectangle, and SwitchSides mirrors them for handedness. Update refreshes the plate from
 * ChargeAmount every frame, then routes one input source into AttemptRam. AttemptRam picks between
 * a regular ram gated by m_fCoolDownTimer and an insta-ram gated by m_fCoolDownInstaRamTimer and
 * LevelManager, aiming both through FindRamTarget. RamStarted fires when a ram begins, and
 * InstaRamFinished fires once CarVFX reports the insta-ram effect is over.
 */
using UnityEngine;

[RequireComponent(typeof(CarSound))]
[RequireComponent(typeof(CarPhysics))]
public class TouchRamControl : MonoBehaviour
{
    //////////////////////////////////////////////////////////////////////////
    // CONSTS
    //////////////////////////////////////////////////////////////////////////
    private const float k_fInvulnerableTime = 1f;

    /// <summary>
    /// Screen fractions and plate-relative factors fed to UIRelative in Awake; only the X border
    /// and the 2P Y border are read by the shown code.
    /// </summary>
    private const float k_fRamBorderXPos = 0.005f;
    private const float k_fRamBorder1PYPos = 0.82f;
    private const float k_fRamBorder1PIPadYPos = 0.05f; //The better one for iPad.
    private const float k_fRamBorder2PYPos = 0.82f;

    private const float k_fRamBarXPos = 0.55f;
    private const float k_fRamBarYPos = -0.4f;

    /// <summary>
    /// Alpha, button, bounce-scale and select-width constants below are not read by the shown
    /// methods.
    /// </summary>
    private const float k_fRamBackChargingAlpha = 0.6f;

    private const float k_fRamButtonBorderXPos = 1f;
    private const float k_fRamButtonBorderYPos = 0.8f;
    private const float k_fRamButtonSelectW = 0.12f;

    private const float k_fInstaRamButtonSelectW = 0.12f;

	private const string k_sRamCoolBaseChargeLeftImg = "HudRamChargingPlateLeft.png";
	private const string k_sRamCoolBaseLeftImg = "HudRamChargedPlateLeft.png";

	private const string k_sRamCoolBaseChargeRightImg = "HudRamChargingPlate.png";
	private const string k_sRamCoolBaseRightImg = "HudRamChargedPlate.png";

	private const string k_sRamCoolBarImg = "HudRamChargeBar.png";

	private const string k_sStunnerImg = "HudStunner.png";

    private const string k_sHintBlobImg = "HudPeripheralHintBlob.png";

    /// <summary>
    /// Minimum gap between insta-rams, and the delay after a regular ram before an insta-ram may
    /// follow.
    /// </summary>
    private const float k_fCoolDownInstaRamTime = 0.3f;
    private const float k_fBlobHintXPos = 0.2425f;
    private const float k_fBlobHintYPos = 0.65f;

    private const float k_fBounceScale = 1f;
    /// <summary>
    /// Negative so a positive bounce shrinks the plate: a bounce value of 1 gives a scale of 1 + 1
    /// * -0.1 = 0.9.
    /// </summary>
    private const float k_fMaxBounceScale = -0.1f;

    //////////////////////////////////////////////////////////////////////////
    // PUBLIC MEMBERS
    //////////////////////////////////////////////////////////////////////////
    public bool m_bLeftSideOfScreenActive = true;
    public bool m_bRightSideOfScreenActive = true;

    /// <summary>
    /// Used as a velocity change, because AttackRam scales it by the rigidbody mass before applying
    /// it as an impulse.
    /// </summary>
    public float m_fRamStrength = 50.0f;
    public float m_fCoolDownTime = 5.0f;
    public float m_fRamProximity = 50.0f;

    public float m_fInstaRamStrength = 50.0f;
    public float m_fInstaRamProximity = 20.0f;
    public float m_fInstaRamMultiplier = 1.0f;

    public float m_fStunnerProximity = 100.0f;
    public float m_fTurboCoolDownTime = 0;

    public bool m_bInstaRamBounce = false;

    public System.Action<ERamType> RamStarted;
    public System.Action InstaRamFinished;

	//////////////////////////////////////////////////////////////////////////
	// PRIVATE MEMBERS
	//////////////////////////////////////////////////////////////////////////
	private CarPhysics m_carPhysics;
    private CarSound m_carSound;
    private CarVFX m_carVFX;
    private IngameHUD m_ingameHUD;

    [System.NonSerialized]
    public bool m_bCanRam = true;
    /// <summary>
    /// Id of the touch being tracked, or -1 when none; cleared when that touch ends or is
    /// cancelled.
    /// </summary>
    private int m_nFirstFingerID = -1;
    /// <summary>
    /// Time.time at which the regular ram is ready again; 0 before the first ram, so the first ram
    /// is ready at once.
    /// </summary>
    private float m_fCoolDownTimer;
    private float m_fCoolDownInstaRamTimer;//Separate timer for instarams

    private UIProgressBar m_ramProgressBar;
    /// <summary>
    /// Tap area in bottom-up screen coordinates, matching Touch.position and Input.mousePosition.
    /// </summary>
    private Rect m_instaRamSelectRect = new Rect();

    /// <summary>
    /// Set by AttemptRam; Update polls the insta-ram state and returns it to k_eNone when the
    /// effect ends.
    /// </summary>
    private ERamType m_eRamType = ERamType.k_eNone;

    private UISprite m_hintBlob;

    private Color m_ramBarColorCharging = new Color(1f, 0.27058825f, 0.050980393f);
    private Color m_ramBarColorCharged = new Color(0.050980393f, 0.50980395f, 1f);
    private Color m_hintBlobRamColor = new Color(0.14509805f, 1-0.3215686f, 1f);
    private Color m_hintBlobInstaRamColor = new Color(0.8862745f, 1-0.55686274f, 0);

	//////////////////////////////////////////////////////////////////////////

    public enum ERamType
    {
        k_eNone = 0,
        k_eRam,
        k_eInstaRam,
    }

    /// <summary>
    /// Component references are fetched before the toolkit check, so AttemptRam still works when
    /// there is no UI toolkit; in that case the bar stays null and the null checks in SwitchSides
    /// and Update skip the HUD.
    /// </summary>
    void Awake()
    {
        m_carPhysics = GetComponent<CarPhysics>();
        m_carSound = GetComponent<CarSound>();
        m_carVFX = GetComponent<CarVFX>();
        m_ingameHUD = FindObjectOfType(typeof(IngameHUD)) as IngameHUD;

		if (UI.firstToolkit == null)
			return;

        // Only the left half of the screen starts active for touch tracking once the HUD exists.
        m_bRightSideOfScreenActive = false;

        int nBlobX = (int)UIRelative.xPercentFrom(UIxAnchor.kRight, k_fBlobHintXPos);
        int nBlobY = (int)UIRelative.yPercentFrom(UIyAnchor.kTop, k_fBlobHintYPos);
        m_hintBlob = UI.firstToolkit.addSprite(k_sHintBlobImg, nBlobX, nBlobY, m_ingameHUD.GlobalHUDScale * 1, 26, false);
        m_hintBlob.color = m_hintBlobRamColor;
        m_hintBlob.hidden = true;
        m_hintBlob.centerize();

        // The charged right plate's frame size sets the bar layout and the tap rectangle's size.
        UITextureInfo titanBG = UI.firstToolkit.textureInfoForFilename(k_sRamCoolBaseRightImg);

        // The X border is scaled by the HUD aspect correction, and the plate width is passed so
        // the anchor accounts for the sprite's size.
        int nHud10BarX = (int)UIRelative.xPercentFrom(UIxAnchor.kRight, k_fRamBorderXPos * m_ingameHUD.HUDAspectXCorrectionScale, titanBG.frame.width * m_ingameHUD.GlobalHUDScale);
        int nHud10BarY = (int)UIRelative.yPercentFrom(UIyAnchor.kTop, k_fRamBorder2PYPos);

        int nHud10BarBarX = (int)(k_fRamBarXPos * (titanBG.frame.width * m_ingameHUD.GlobalHUDScale));
        int nHud10BarBarY = (int)(k_fRamBarYPos * (titanBG.frame.height * m_ingameHUD.GlobalHUDScale));

        m_ramProgressBar = UIProgressBar.create(UI.firstToolkit, k_sRamCoolBarImg, k_sRamCoolBaseRightImg, nHud10BarBarX, nHud10BarBarY, nHud10BarX, nHud10BarY, true, m_ingameHUD.GlobalHUDScale, 8, -1);
        m_ramProgressBar.centerize();
        m_ramProgressBar.zIndex = 22.0f;
        m_ramProgressBar.BarZIndex = -1.0f;
        m_ramProgressBar.resizeTextureOnChange = true;
        m_ramProgressBar.BarColor = m_ramBarColorCharged;
        m_ramProgressBar.value = 1.0f;
        m_ramProgressBar.hidden = true;

        // The hint blob sits at the bar's position, one unit further along z.
        Vector3 vExpandedPosition = m_ramProgressBar.position;
        vExpandedPosition.z += 1;
        m_hintBlob.position = vExpandedPosition;

        // The toolkit measures y down from the top, so fInstaBottom is the bar's lower edge in
        // that space. The rectangle is twice the plate height and is centred on that edge after
        // flipping it into bottom-up coordinates with Screen.height.
        float fInstaBottom = nHud10BarY + (m_ramProgressBar.height * 0.5f);
        m_instaRamSelectRect.width = (titanBG.frame.width * m_ingameHUD.GlobalHUDScale);
        m_instaRamSelectRect.height = (titanBG.frame.height * m_ingameHUD.GlobalHUDScale) * 2;

        // x is recomputed from the centred bar so the rectangle's left edge matches the bar's left
        // edge.
        nHud10BarX = (int)(m_ramProgressBar.position.x - (m_ramProgressBar.width * 0.5f));
        m_instaRamSelectRect.x = nHud10BarX;
        m_instaRamSelectRect.y = Screen.height - (fInstaBottom + (m_instaRamSelectRect.height * 0.5f));

        // Applies the current handedness straight away, in case the default layout is on the wrong
        // side.
        SwitchSides();
    }

    public void SwitchSides()
    {
        if (m_ramProgressBar == null)
            return;

        // True when the bar lies left of centre. The HUD is mirrored whenever this equals the
        // left-handed flag: with a width of 1000 and the bar at x 950, a right-handed player gives
        // false == false, so the bar moves to x 50.
        bool bRightSide = (m_ramProgressBar.position.x < Screen.width * 0.5f);
        //Me 'as is tel you what side we are on, Game Manager says to switch sides, Me 'as is does it.
        if (GameManager.Get.IsControlLeftHanded == bRightSide)
        {
            Vector3 vNewPosition = m_ramProgressBar.position; 
            vNewPosition.x = Screen.width - m_ramProgressBar.position.x;
            m_ramProgressBar.position = vNewPosition;
            vNewPosition.z += 1;
            m_hintBlob.position = vNewPosition;

            // The left and right plates are separate images, so the mirrored image must match the
            // charge state, just as Update chooses it.
            if (m_ramProgressBar.value >= 1)
            {
				m_ramProgressBar.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sRamCoolBaseRightImg : k_sRamCoolBaseLeftImg);
            }
            else
            {
				m_ramProgressBar.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sRamCoolBaseChargeRightImg : k_sRamCoolBaseChargeLeftImg);
            }
        }

        // Runs even without a mirror, so the tap rectangle always follows the bar's current x.
        int nHud10BarX = (int)(m_ramProgressBar.position.x - (m_ramProgressBar.width * 0.5f));
        m_instaRamSelectRect.x = nHud10BarX;
    }

    void Update()
    {
        // If m_carVFX is null this never clears, and the insta-ram state stays set.
        if (m_eRamType == ERamType.k_eInstaRam)
        {
            // Wait for InstaRam to finish before allowing another
            if (m_carVFX != null && !m_carVFX.InstaRamRunning)
            {
                if (InstaRamFinished != null)
                    InstaRamFinished();

                m_eRamType = ERamType.k_eNone;
            }
        }

        if (m_bInstaRamBounce)
        {
            // Scales the plate and hint blob together; see k_fMaxBounceScale for the arithmetic.
            float fBounceMult = 1 + (GUIManager.GetBounce() * k_fMaxBounceScale);
            Vector3 vBounceScale = new Vector3(fBounceMult, fBounceMult, fBounceMult);
            m_ramProgressBar.localScale = vBounceScale;
            m_hintBlob.localScale = vBounceScale;
        }

        // While hidden, HideCounts is called every frame and input is not read. The show branch
        // below runs only while the bar is still hidden, so ShowCounts fires once per change back
        // to visible.
        if (!LevelManager.Get.IsHUDWanted() || !m_bCanRam || LevelManager.IsPaused)
        {
            if (m_hintBlob != null)
                m_hintBlob.hidden = true;

            if (m_ramProgressBar != null)
            {
                m_ramProgressBar.hidden = true;
                m_ramProgressBar.BarHidden = true;
            }

            if (m_ingameHUD)
                m_ingameHUD.HideCounts(false, true, true);

            return;
        }
        else if (m_ramProgressBar != null && m_ramProgressBar.hidden)
        {
            m_hintBlob.hidden = false;
            m_ramProgressBar.hidden = false;
            m_ramProgressBar.BarHidden = false;
            m_ingameHUD.ShowCounts(false, true, false);
        }


        if (m_ramProgressBar != null)
        {
            // The colour and image are swapped only when the colour differs, so setSpriteImage
            // runs on charge-state changes rather than every frame.
            m_ramProgressBar.value = ChargeAmount;
            if (m_ramProgressBar.value >= 1.0f)
            {
                if (m_ramProgressBar.BarColor != m_ramBarColorCharged)
                {
                    m_ramProgressBar.BarColor = m_ramBarColorCharged;
				    m_ramProgressBar.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sRamCoolBaseRightImg : k_sRamCoolBaseLeftImg);
                }
                // When fully charged the fill bar is hidden and only the charged plate shows. The
                // blob returns to the ram colour, after AttemptRam switched it to the insta-ram
                // colour during cooldown.
                m_ramProgressBar.BarHidden = true;

                m_hintBlob.color = m_hintBlobRamColor;
            }
            else
            {
                if (m_ramProgressBar.BarColor != m_ramBarColorCharging)
                {
                    m_ramProgressBar.BarColor = m_ramBarColorCharging;
				    m_ramProgressBar.setSpriteImage(GameManager.Get.IsControlLeftHanded ? k_sRamCoolBaseChargeRightImg : k_sRamCoolBaseChargeLeftImg);
                }
                m_ramProgressBar.BarHidden = false;
            }
        }

        // The HUD above keeps updating during pause-free slow-downs and cutscenes, but no input is
        // taken when time is frozen or a cutscene drives this object.
        if (Time.timeScale == 0.0f || LevelManager.Get.IsCutsceneControlling(gameObject))
            return;

        // The sources form an else-if chain, so each frame reads only one: touches first, then
        // mouse, then keys.
        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            for (int i = 0, len = Input.touchCount; i < len; ++i)
            {
                Touch finger = touches[i];

                // While the super-cop processing flag is set, or once a touch ends on the ram
                // rectangle, the touch cannot claim the left half. It is tracked only if it lies
                // in an active right half.
                bool bAllowTouch = m_ingameHUD.ProcessingSuperCop;


                // If a touch on the ram button ends, attempt an instaRam.
                if (m_instaRamSelectRect.Contains(finger.position) && finger.phase == TouchPhase.Ended)
                {
                    AttemptRam(true);
                    bAllowTouch = true;
                }

                if (bAllowTouch || !(finger.position.x < Screen.width * 0.5f && m_bLeftSideOfScreenActive))
                {
                    if (!(finger.position.x > Screen.width * 0.5f && m_bRightSideOfScreenActive))
                        continue;
                }
 
                // The first qualifying touch is recorded; later touches are ignored until it ends
                // or is cancelled.
                if (m_nFirstFingerID >= 0)
                {
                    if(finger.fingerId == m_nFirstFingerID)
                    {
                        if(finger.phase == TouchPhase.Ended || finger.phase == TouchPhase.Canceled)
                        {
                            m_nFirstFingerID = -1;
                        }
                    }
                }
                else
                {
                    m_nFirstFingerID = finger.fingerId;
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            // A click only attempts an insta-ram, which still becomes a regular ram when that
            // cooldown has expired.
            if (m_instaRamSelectRect.Contains(Input.mousePosition))
            {
                AttemptRam(true);
            }
        }
        else if (Input.GetKeyDown("space") && m_bLeftSideOfScreenActive)
        {
            AttemptRam();
        }
        else if (Input.GetKeyDown("return") && m_bRightSideOfScreenActive)
        {
            AttemptRam();
        }
        else if (Input.GetKeyDown("t") || Input.GetKeyDown("v"))
        {
            AttemptRam(true);
        }
    }

    public float ChargeAmount
    {
        get
        {
            // Charge rises linearly over the cooldown: with a 5 s cooldown, 2 s after a ram 3 s
            // remain, giving 1 - 3/5 = 0.4. Before any ram the remaining time is negative, and the
            // clamp gives 1.
            float fRemainTime = m_fCoolDownTimer - Time.time;
            float fChargeAmount = 1.0f - (fRemainTime / m_fCoolDownTime);
            return Mathf.Clamp01(fChargeAmount);
        }
    }

    /// <summary>
    /// The regular ram is checked first, so a full charge is always spent on a regular ram even
    /// when instaRam is requested. The insta-ram path runs only when the regular ram is cooling
    /// down.
    /// </summary>
    private void AttemptRam(bool instaRam = false)
    {
        if (!m_bCanRam)
            return;

        if (Time.time > m_fCoolDownTimer)
        {
            //Looks like we can do a regular ram.
            Vector3 vForce = transform.forward;
            // With no valid target the ram pushes straight ahead along the car's forward axis.
            Vector3 vRamVector = vForce * m_fRamStrength;

            GameObject target = FindRamTarget();
            if (target != null)
            {
                vForce = (target.transform.position - transform.position).normalized;
                vRamVector = vForce * m_fRamStrength;
                // Briefly ignores damage from the car being rammed, for k_fInvulnerableTime
                // seconds.
                m_carPhysics.MakeInvulnerableAgainst(target, k_fInvulnerableTime);
            }

            // Multiplying by mass under ForceMode.Impulse gives a velocity change equal to
            // m_fRamStrength, whatever the car weighs.
            rigidbody.AddForce(vRamVector * rigidbody.mass, ForceMode.Impulse);

            if (m_carSound != null)
                m_carSound.Ram();
            if (m_carVFX != null)
                m_carVFX.Ram(false);

            m_fCoolDownTimer = Time.time + m_fCoolDownTime;

            //Need to save this just to allow one instaRam quickly after a ram.
            m_fCoolDownInstaRamTimer = Time.time + k_fCoolDownInstaRamTime;

            m_eRamType = ERamType.k_eRam;
            if (RamStarted != null)
                RamStarted(ERamType.k_eRam);

            if (m_hintBlob != null)
                m_hintBlob.color = m_hintBlobInstaRamColor;
        }
        else if (instaRam && Time.time > m_fCoolDownInstaRamTimer)
        {
            // LevelManager decides whether an insta-ram is available; on false nothing happens,
            // and the insta timer is not advanced.
            if (LevelManager.Get.UseInstaRam())
            {
                //Good to go for a bonusy instaRam!
                Vector3 vForce = transform.forward;
                Vector3 vRamVector = vForce * m_fInstaRamStrength;

                GameObject target = FindRamTarget();
                if (target != null)
                {
                    vForce = (target.transform.position - transform.position).normalized;
                    vRamVector = vForce * m_fInstaRamStrength;
                    m_carPhysics.MakeInvulnerableAgainst(target, k_fInvulnerableTime);
                    // The collision multiplier is set only when a target is found, and it is not
                    // reset in the code shown.
                    m_carPhysics.m_fCollisionMultipiler = m_fInstaRamMultiplier;
                    Collider otherCollider = collider;
                    if (otherCollider != null)
                    {
                        Bounds otherBounds = otherCollider.bounds;
                        Collider targetCollider = target.collider;
                        if (targetCollider != null)
                        {
                            Bounds targetBounds = targetCollider.bounds;
                            // If the two bounds already overlap, the hit is registered at once by
                            // tagging the target's CarPhysics and DriveAI with this car, when
                            // those components exist.
                            if (otherBounds.Intersects(targetBounds))
                            {//Check right on if the ram is good.
                                CarPhysics victim = target.GetComponent<CarPhysics>();
                                if (victim)
                                {//Hit somebody?
                                    victim.SetInstaramObject(gameObject);
                                }

                                DriveAI deputy = target.GetComponent<DriveAI>();
                                if (deputy)
                                {
                                    deputy.SetInstaramObject(gameObject);
                                }
                            }
                        }
                    }
                }

                rigidbody.AddForce(vRamVector * rigidbody.mass, ForceMode.Impulse);

                if (m_carSound != null)
                    m_carSound.Ram();
                if (m_carVFX != null)
                    m_carVFX.Ram(true);

                //Save the instaRam timer to make sure no constant full-screen ramming!!!!
                m_fCoolDownInstaRamTimer = Time.time + k_fCoolDownInstaRamTime;


                m_eRamType = ERamType.k_eInstaRam;
                if (RamStarted != null)
                    RamStarted(ERamType.k_eInstaRam);
            }
        }
    }

	/// <summary>
	/// Returns the closest felon LevelManager reports for m_fRamProximity, but only if it lies in
	/// front. A positive dot product with the car's forward axis means it is within 90 degrees of
	/// straight ahead; a target level with or behind the car gives null.
	/// </summary>
	public GameObject FindRamTarget()
	{
        GameObject target = LevelManager.Get.GetClosestFelon(transform.position, m_fRamProximity);
		if (target != null)
		{
			Vector3 vTargetVector = target.transform.position - transform.position;

			float fDot = Vector3.Dot(transform.forward, vTargetVector);

			// Ram cone
			if (fDot > 0.0f) // In the direction of the target
			{
                return target;
			}
		}

        return null;
	}

	/// <summary>
	/// Returns true for any point inside the tap rectangle, whether or not a ram actually happened.
	/// bResetRam zeroes the insta timer so its gap check passes at once.
	/// </summary>
	public bool IsOnRamButton(Vector2 vScreenPos, bool bResetRam = false)
	{
        if (m_instaRamSelectRect.Contains(vScreenPos))
        {
            if (bResetRam)
                m_fCoolDownInstaRamTimer = 0;

            AttemptRam(true);
            return true;
        }

        return false;
	}
}
