/*
 * Manages a car's particle effects and skin materials. Two nested wrappers, CarEffect for legacy
 * ParticleEmitter prefabs and CarParticleSystem for a ParticleSystem prefab, instantiate their
 * prefab in Create; they clear m_bUse when no prefab is set, and their emit and play calls then do
 * nothing. Awake creates each effect either as a child at a local offset or unparented so each
 * burst is placed in world space, and the public methods (Impact, Ram, EmitEngineSmoke,
 * EmitSkidSmoke, Explode and the toggles) fire them, some behind their own timers. Start builds a
 * dark copy of the light material for the FlashControllers, and the skin methods swap the skin
 * material on every child MeshRenderer by matching the material currently in use.
 */
using UnityEngine;

public class CarVFX : MonoBehaviour
{
    [System.Serializable]
    public class CarParticleSystem
    {
        /// <summary>
        /// Set in the inspector; Create clears it when no prefab is assigned, and both Play
        /// overloads return early while it is false.
        /// </summary>
        public bool m_bUse;

        public GameObject m_oPrefab;

        /// <summary>
        /// The runtime instance and its cached ParticleSystem are not serialized and stay null when
        /// Create returns early.
        /// </summary>
        [System.NonSerialized]
        public GameObject m_oInstance;

        [System.NonSerialized]
        public ParticleSystem m_particleSystem;

        public bool IsRunning
        {
            get
            {
                // This assumes Create has found a particle system whenever m_bUse is true. When
                // m_bUse is false, m_particleSystem stays null.
                return m_bUse && m_particleSystem.IsAlive();
            }
        }

        /// <summary>
        /// Instantiates the prefab at the world origin; as a child it takes identity local rotation
        /// and the given local offset, otherwise it stays unparented until Play moves it. The
        /// instance is named prefab name plus parent name.
        /// </summary>
        public void Create(GameObject oParent, bool bChild = true, float fLocalOffsetX = 0, float fLocalOffsetY = 0, float fLocalOffsetZ = 0, float startRotation = 0)
        {
            if (!m_bUse || m_oPrefab == null)
            {
                m_bUse = false;
                return;
            }

            m_oInstance = Object.Instantiate(m_oPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (bChild)
            {
                m_oInstance.transform.parent = oParent.transform;
                m_oInstance.transform.localRotation = Quaternion.identity;

                Vector3 posOffset = new Vector3(fLocalOffsetX, fLocalOffsetY, fLocalOffsetZ);
                m_oInstance.transform.localPosition = posOffset;
            }
            else
            {
                m_oInstance.transform.parent = null;
            }
            	
            m_oInstance.name = m_oPrefab.name + oParent.name;

            m_particleSystem = m_oInstance.GetComponent<ParticleSystem>();
            // Start rotation is the instance's world yaw in radians plus the extra startRotation;
            // e.g. a child of a car at yaw 90 given 45° gets π/2 + π/4 ≈ 2.356 rad.
            m_particleSystem.startRotation = DegreesToRadian(m_oInstance.transform.eulerAngles.y) + startRotation;
        }

        float DegreesToRadian(float angle)
        {
            return (Mathf.PI * angle) / 180.0f;
        }
		
		//emit at world position with world rotation
        public void Play(Vector3 position, Quaternion rotation, bool bClear = false)
        {
            if (!m_bUse)
            {
                return;
            }

            // Clearing drops live particles before the new burst.
            if (bClear)
            {
                m_particleSystem.Clear();
            }

			//set the position and rotation the particles to be emmitted
			//emits in the Y+ of the particle system
            m_oInstance.transform.position = position;
            m_oInstance.transform.rotation = rotation;

            m_particleSystem.Play();
        }

        public void Play(bool bClear = false)
        {
            if (!m_bUse)
            {
                return;
            }

            if (bClear)
            {
                m_particleSystem.Clear();
            }

            m_particleSystem.Play();
        }
    }

    [System.Serializable]
    public class CarEffect
    {
        public bool m_bUse;

        public GameObject m_oPrefab;

        [System.NonSerialized]
        public GameObject m_oInstance;

        [System.NonSerialized]
        public ParticleEmitter m_emitter;

        [System.NonSerialized]
        public ParticleAnimator m_animator;

        /// <summary>
        /// Uses the same placement rules as CarParticleSystem.Create, caches the emitter and
        /// animator, and turns continuous emission off, so particles appear only on Emit or when a
        /// caller sets emit again (SetFireActive, SetTargetMarkerActive).
        /// </summary>
        public void Create(GameObject oParent, bool bChild = true, float fLocalOffsetX = 0, float fLocalOffsetY = 0, float fLocalOffsetZ = 0)
        {
            if (!m_bUse || m_oPrefab == null)
            {
                m_bUse = false;
                return;
            }

            m_oInstance = Object.Instantiate(m_oPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (bChild)
            {
                m_oInstance.transform.parent = oParent.transform;
                m_oInstance.transform.localRotation = Quaternion.identity;

                Vector3 posOffset = new Vector3(fLocalOffsetX, fLocalOffsetY, fLocalOffsetZ);
                m_oInstance.transform.localPosition = posOffset;
            }
            else
            {
                m_oInstance.transform.parent = null;
            }

            m_oInstance.name = m_oPrefab.name + oParent.name;
            m_emitter = m_oInstance.GetComponent<ParticleEmitter>();
            m_animator = m_oInstance.GetComponent<ParticleAnimator>();

            m_emitter.emit = false;
        }

        /// <summary>
        /// Negative emission limits (the -1 defaults) leave the emitter's own range in place;
        /// non-negative ones overwrite it, and the overwrite stays on the emitter for later calls.
        /// The ref parameters are only read.
        /// </summary>
        public void Emit(ref Vector3 vPosition, ref Quaternion qSprayDir, float fMinEmission = -1, float fMaxEmission = -1, bool bClear = false)
        {
            if (!m_bUse)
            {
                return;
            }

            if (bClear)
            {
                m_emitter.ClearParticles();
            }

            // emitter is static

            m_oInstance.transform.position = vPosition;
            m_oInstance.transform.rotation = qSprayDir;

            if (fMinEmission >= 0.0f)
            {
                m_emitter.minEmission = fMinEmission;
            }

            if (fMaxEmission >= 0.0f)
            {
                m_emitter.maxEmission = fMaxEmission;
            }

            m_emitter.Emit();
        }

        /// <summary>
        /// Bursts wherever the instance currently is, which for child effects is their offset on
        /// the car.
        /// </summary>
        public void Emit(bool bClear = false)
        {
            if (!m_bUse)
            {
                return;
            }

            if (bClear)
            {
                m_emitter.ClearParticles();
            }

            m_emitter.Emit();
        }
    }

    /// <summary>
    /// Impact bursts are limited to one per second per car.
    /// </summary>
    private const float k_fImpactInterval = 1.0f;
    /// <summary>
    /// Damage of 25 or more gives the densest impact burst; the emission ranges below are lerped by
    /// the clamped damage fraction.
    /// </summary>
    private const float k_fImpactParticleMaxDamage = 25.0f;
    private const float k_fImpactParticleMinEmissionMin = 0.0f;
    private const float k_fImpactParticleMinEmissionMax = 25.0f;
    private const float k_fImpactParticleMaxEmissionMin = 5.0f;
    private const float k_fImpactParticleMaxEmissionMax = 25.0f;

    /// <summary>
    /// Engine smoke repeats every 0.5 s at speeds up to 5 and every 0.1 s above that, with at most
    /// 5 particles per burst.
    /// </summary>
    private const float k_fEngineSmokeSlowSpeed = 5.0f;
    private const float k_fEngineSmokeEmitIntervalFast = 0.1f;
    private const float k_fEngineSmokeEmitIntervalSlow = 0.5f;
    private const float k_fEngineSmokeMaxEmission = 5.0f;
    private const float k_fEngineSmokeMaxLowHealth = 0.0f;

    public CarEffect m_impactDebris;
    public CarEffect m_impactChips;
    public CarEffect m_impactFlash;
    public CarEffect m_impactRingWave;

    public CarEffect m_ramFlash;
    public CarEffect m_ramBlastwave;

    public CarParticleSystem m_instaRam;

    public CarEffect m_engineSmoke;
    public CarEffect m_engineFire;

    public CarEffect m_explosion;
    public CarEffect m_skidSmoke;
    public CarEffect m_targetMarker;

    /// <summary>
    /// Material currently on the skinned slots; SetSkinMaterial finds slots by reference equality
    /// with it and then replaces this field.
    /// </summary>
    public Material m_currentSkinMaterial;

    private CarPhysics m_carPhysics;

    /// <summary>
    /// Time.time after which the next engine smoke burst may fire.
    /// </summary>
    private float m_fEngineSmokeTimer;
    /// <summary>
    /// Time.time before which Impact does nothing.
    /// </summary>
    private float m_fImpactTimeout;

    /// <summary>
    /// Offsets along the car's forward and up axes for the engine and ram effects, read in Awake
    /// and by EmitEngineSmoke.
    /// </summary>
    public float m_fEngineZ = 2.0f;
    public float m_fEngineHeight = 1.5f;
    public float m_fRamZ = -4.0f;
    public float m_fRamFlashHeight = 1.0f;

    /// <summary>
    /// Found in Awake by the child names ParticleRed and ParticleBlue; SetLightColour needs both.
    /// </summary>
    private ParticleAnimator m_redLightAnimator;
    private ParticleAnimator m_blueLightAnimator;

    /// <summary>
    /// Start builds the dark material, and PlayerSetSkin loads the normal and supercop skins.
    /// </summary>
    private Material m_darkMaterial;
    private Material m_normalMaterial;
    private Material m_superCopMaterial;

    private bool m_bIsSuperCop;

    public bool InstaRamRunning
    {
        get
        {
            return m_instaRam.IsRunning;
        }
    }
        

    private void Awake()
    {
        m_carPhysics = GetComponent<CarPhysics>();

        // all of these are directional
        m_impactDebris.Create(gameObject, false);
        m_impactChips.Create(gameObject, false);
        m_impactFlash.Create(gameObject, false);
        m_impactRingWave.Create(gameObject, false);

        // these come from the front of the car - ish
        m_ramFlash.Create(gameObject, true, 0.0f, m_fRamFlashHeight, m_fRamZ);
        m_ramBlastwave.Create(gameObject, true, 0.0f, 0.0f, m_fRamZ);

        //Instantiate -could have just a child emitter - but the ramblast derives its scal from the particle Size - need two emitters together in this case
        m_instaRam.Create(gameObject, true, 0.0f, m_fRamFlashHeight, m_fRamZ, 45 * Mathf.Deg2Rad);
        
        // over the engine
        m_engineSmoke.Create(gameObject, false);
        m_engineFire.Create(gameObject, true, 0.0f, m_fEngineHeight, m_fEngineZ);

        // for gameover
        m_explosion.Create(gameObject);

        m_skidSmoke.Create(gameObject, false);

        m_targetMarker.Create(gameObject);
        // Fire and target marker start off; setting UseTargetMarker to false also makes
        // SetTargetMarkerActive ignore calls until a caller sets it true.
        SetFireActive(false);
        SetTargetMarkerActive(false);
        UseTargetMarker = false;

         // set up the light colour animators
        ParticleAnimator[] paAnimators = GetComponentsInChildren<ParticleAnimator>();
        // When several children share a name the last one found wins; if either is missing,
        // SetLightColour does nothing.
        foreach (ParticleAnimator particleAnimator in paAnimators)
        {
            if (particleAnimator.gameObject.name == "ParticleRed")
            {
                m_redLightAnimator = particleAnimator;
            }
            else if (particleAnimator.gameObject.name == "ParticleBlue")
            {
                m_blueLightAnimator = particleAnimator;
            }
        }
    }

    private void Start()
    {
        // find the original skin colour - read it from the material
        Material lightMat = null;
        // The first FlashController's renderer supplies the light material; without one, or
        // without a dark shader on the LevelManager, m_darkMaterial stays null.
        FlashController[] aFlash = GetComponentsInChildren<FlashController>();
        if ((aFlash != null) && (aFlash.Length > 0))
        {
            MeshRenderer mr = aFlash[0].gameObject.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                lightMat = mr.sharedMaterial;
            }
        }

        // instantiate the dark readable material
        if ((lightMat != null) && (LevelManager.Get.m_darkCarShader != null))
        {
            // A new Material copied from the shared one, so changing its shader leaves the
            // original untouched.
            m_darkMaterial = new Material(lightMat);
            m_darkMaterial.name += "Dark";
            m_darkMaterial.shader = LevelManager.Get.m_darkCarShader;
        }
        
        // pass it to all the flashcontrollers
        foreach (FlashController fc in m_carPhysics.FlashControllers)
        {
            // Every FlashController listed by CarPhysics receives the material, even when it is
            // null.
            fc.SetDarkMaterial(m_darkMaterial);
        }
    }


    public void Impact(Vector3 vPosition, Vector3 vNormal, float fDamage, bool bDoRingWave = false)
    {
        if (Time.time < m_fImpactTimeout)
        {
            return;
        }

        // The burst faces along the surface normal, with world up kept as up.
        Quaternion qWorldRot = Quaternion.LookRotation(vNormal, Vector3.up);

        // Example: damage 10 gives c = 0.4, which is halved to 0.2 when PlatformPowerIndex is 0;
        // at 0.4 debris and chips emit between 10 and 13 particles, at 0.2 between 5 and 9.
        float c = Mathf.Clamp01(fDamage / k_fImpactParticleMaxDamage);
        if (GameManager.Get.PlatformPowerIndex == 0)
        {
            c *= 0.5f;
        }
        float fParticleMinEmission = Mathf.Lerp(k_fImpactParticleMinEmissionMin, k_fImpactParticleMinEmissionMax, c);
        float fParticleMaxEmission = Mathf.Lerp(k_fImpactParticleMaxEmissionMin, k_fImpactParticleMaxEmissionMax, c);

        m_impactDebris.Emit(ref vPosition, ref qWorldRot, fParticleMinEmission, fParticleMaxEmission);
        m_impactChips.Emit(ref vPosition, ref qWorldRot, fParticleMinEmission, fParticleMaxEmission);
        // Flash and ring wave keep their prefab emission ranges.
        m_impactFlash.Emit(ref vPosition, ref qWorldRot);

        if (bDoRingWave)
        {
            m_impactRingWave.Emit(ref vPosition, ref qWorldRot);
        }

        // The cooldown starts only after a burst, so calls made during it are dropped rather than
        // queued.
        m_fImpactTimeout = Time.time + k_fImpactInterval;
    }

	public void Ram(bool instaRam)
	{
        if (instaRam)
        {
            if (m_instaRam.m_bUse)
            {
                // Rotation comes from the car's current yaw plus 45°, e.g. yaw 90 gives 135° or
                // about 2.356 rad, replacing the value set in Create; Play then moves the instance
                // to the car's pivot and clears old particles.
                m_instaRam.m_particleSystem.startRotation = ((transform.eulerAngles.y + 45) * Mathf.Deg2Rad);
            }
            m_instaRam.Play(transform.position, transform.rotation, true);
            
        }
        else
        {
            // The non-insta ram bursts at the two child offsets set in Awake.
            m_ramBlastwave.Emit();
            m_ramFlash.Emit();
        }
    }



    public void EmitEngineSmoke(float fHealth, float fSpeed = 0.0f )
    {
        if (Time.time > m_fEngineSmokeTimer)
        {
            // Smoke starts m_fEngineZ ahead of the car's pivot and sprays backwards.
            Vector3 vPosition = transform.position + (transform.forward * m_fEngineZ);
            Vector3 vDir = -transform.forward;
           
            Quaternion qWorldRot = Quaternion.LookRotation(vDir, Vector3.up);

            // This is one minus the clamped health fraction: health 100 or more gives 0 and no
            // smoke, health 25 gives 0.75 and at most 3.75 particles, and health 0 or less gives
            // 5.
            float fHealthPercent =  1.0f - Mathf.Clamp01((fHealth / 100 ) );

            float fMinEmission = k_fEngineSmokeMaxLowHealth;
            float fMaxEmission = Mathf.Lerp(0.0f, k_fEngineSmokeMaxEmission, fHealthPercent);


            if (fMaxEmission > 0.0f)
            {
                m_engineSmoke.Emit(ref vPosition, ref qWorldRot, fMinEmission, fMaxEmission);
            }

            //speed value is passed in on player - so we slow smoke when standing still
            if (fSpeed <= k_fEngineSmokeSlowSpeed)
            {
                // The timer advances even when no smoke was emitted; the default speed of 0 takes
                // this slow interval.
                m_fEngineSmokeTimer = Time.time + k_fEngineSmokeEmitIntervalSlow;
            }
            else
            {
                m_fEngineSmokeTimer = Time.time + k_fEngineSmokeEmitIntervalFast;
            }
        }
    }

    public void SetFireActive(bool bActive)
    {
        // Does nothing when the fire effect had no prefab.
        if (m_engineFire.m_bUse)
        {
            m_engineFire.m_emitter.emit = bActive;
        }
    }

    public void Explode()
    {
        // Bursts at the explosion instance, which Awake placed as a child at the car's origin.
        m_explosion.Emit();
    }

    public void EmitSkidSmoke(Vector3 vWheelGroundPoint, float fSkidGroundSpeed)
    {
        if (!m_skidSmoke.m_bUse)
        {
            return;
        }

        // Velocity combines the emitter's local velocity turned into the car's frame, its world
        // velocity, and 5% of the velocity of the Rigidbody on this GameObject.
        Vector3 Vel = transform.TransformDirection(m_skidSmoke.m_emitter.localVelocity) + m_skidSmoke.m_emitter.worldVelocity;

        // A single particle is emitted directly: the wheel point is jittered up to 0.1 in x and z
        // and raised 0.5, and size is scaled by skid speed × 0.1 clamped to 0.5..1, so speed 3
        // gives 0.5, 8 gives 0.8 and 20 gives 1.
        m_skidSmoke.m_emitter.Emit((vWheelGroundPoint + new Vector3(Random.Range(-0.1f, 0.1f), 0.5f, Random.Range(-0.1f, 0.1f))),//position
            (Vel + rigidbody.velocity * 0.05f),//velocity
            Random.Range(m_skidSmoke.m_emitter.minSize, m_skidSmoke.m_emitter.maxSize) * Mathf.Clamp(fSkidGroundSpeed * 0.1f, 0.5f, 1), //size
            Random.Range(m_skidSmoke.m_emitter.minEnergy, m_skidSmoke.m_emitter.maxEnergy),//energy
            Color.white,//colour
            Random.Range(0f, 360), //rotation
            0.0f); //angular velocity - rather than using a parameter
    }

    public bool UseTargetMarker
    {
        get
        {
            return m_targetMarker.m_bUse;
        }

        set
        {
            m_targetMarker.m_bUse = value;
        }
    }

    public void SetTargetMarkerActive(bool bActive)
    {
        // changing emitter on or off - while it has live particles fails in version 3.5 - so just clear the emitter if we are turning it off - and don't emitt when im =when turinr on
       
        //also check that we are actually using a target marker
        if (m_targetMarker.m_bUse && m_targetMarker.m_emitter.emit != bActive)
        {
            // Reached only while the marker is in use and its emit state differs from the request,
            // so repeated calls do nothing.
            m_targetMarker.m_emitter.emit = bActive;

            if (!bActive)
            {
                m_targetMarker.m_emitter.ClearParticles();
            }
        }
    }

    public void SetLightColour(bool bRed)
    {
        // Copies one animator's colour animation onto the other so both lights show the same
        // colour: red when bRed is true, blue otherwise.
        if (m_redLightAnimator && m_blueLightAnimator)
        {
            if (bRed)
            {
                m_blueLightAnimator.colorAnimation = m_redLightAnimator.colorAnimation;
            }
            else
            {
                m_redLightAnimator.colorAnimation = m_blueLightAnimator.colorAnimation;
            }
        }
    }

    public void PlayerSetSkin()
    {
        // The supercop material is loaded on every call so ActivateSuperCop has it; with a
        // negative CurrentSkin the normal material is read from the first FlashController's
        // renderer instead of loaded.
        m_superCopMaterial = LoadSkin("Supercop");

        if (GameManager.Get.CurrentSkin >= 0)
        {
            m_normalMaterial = LoadSkin(GameManager.Get.GetVehicleSkinResourceName(GameManager.Get.CurrentSkin));
        }
        else
        {
            FlashController[] aFlash = GetComponentsInChildren<FlashController>();
            if ((aFlash != null) && (aFlash.Length > 0))
            {
                MeshRenderer mr = aFlash[0].gameObject.GetComponent<MeshRenderer>();
                if (mr != null)
                {
                    m_normalMaterial = mr.sharedMaterial;
                }
            }
        }

        // If no normal material was found, SetSkinMaterial ignores the null and the paint stays
        // unchanged.
        SetSkinMaterial(m_normalMaterial);
    }

    public Material LoadSkin(string sSkinName)
    {
        string sPrefix = GameManager.Get.GetVehicleModelResourceName(GameManager.Get.CurrentVehicle);
        // The name is the vehicle model prefix joined directly to the skin name with no separator;
        // Resources.Load returns null when nothing matches.
        string sResName = sPrefix + sSkinName;

        return (Material)Resources.Load(sResName, typeof(Material));
    }

    public void ActivateSuperCop()
    {
        // Repeat calls are no-ops; the flag is set even when no supercop material was loaded, and
        // the swap then does nothing.
        if (m_bIsSuperCop)
        {
            return;
        }
        m_bIsSuperCop = true;

        FlashController[] aFlash = GetComponentsInChildren<FlashController>();
        for (int i = 0; i < aFlash.Length; i++)
        {
            // Every FlashController under the car has its flash cancelled before the swap and
            // RevertMaterial called after it.
            aFlash[i].CancelFlash();
        }

        SetSkinMaterial(m_superCopMaterial);

        for (int i = 0; i < aFlash.Length; i++)
        {
            aFlash[i].RevertMaterial();
        }
    }

    public void DeactivateSuperCop()
    {
        // Mirrors ActivateSuperCop and restores the material that PlayerSetSkin stored as normal.
        if (!m_bIsSuperCop)
        {
            return;
        }
        m_bIsSuperCop = false;

        FlashController[] aFlash = GetComponentsInChildren<FlashController>();
        for (int i = 0; i < aFlash.Length; i++)
        {
            aFlash[i].CancelFlash();
        }

        SetSkinMaterial(m_normalMaterial);


        for (int i = 0; i < aFlash.Length; i++)
        {
            aFlash[i].RevertMaterial();
        }
    }

    private void SetSkinMaterial(Material newSkinMaterial)
    {
        if (newSkinMaterial == null)
        {
            return;
        }

		//if the current skin material is null - try getting it off the flashcontroller - since preview scene doesn't use VFX
		if (m_currentSkinMaterial == null){
			
			//find the original skin colour - read it from the material
        	FlashController[] aFlash = GetComponentsInChildren<FlashController>();
        	if ((aFlash != null) && (aFlash.Length > 0))
        	{
            	MeshRenderer mr = aFlash[0].gameObject.GetComponent<MeshRenderer>();
            	if (mr != null)
            	{
					m_currentSkinMaterial = mr.sharedMaterial;
            	}
        	}		
     	}

        // change all the skined bits of the mesh renderers
        MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
        // The sharedMaterials getter returns a copy, so the edited array is assigned back to take
        // effect.
        foreach (MeshRenderer mr in mrs)
        {
            Material[] aMaterials = mr.sharedMaterials;

            for (int i = 0; i < aMaterials.Length; i++)
            {
                // Slots are matched by reference, so only slots holding the exact current skin
                // material change, and other materials are left alone.
                if (aMaterials[i] == m_currentSkinMaterial)
                {
                    aMaterials[i] = newSkinMaterial;
                }
            }

            mr.sharedMaterials = aMaterials;
        }

        // Tracking the new material lets the next call find the slots just changed, so a swap from
        // normal to supercop and back restores the original paint.
        m_currentSkinMaterial = newSkinMaterial;
    }
}
