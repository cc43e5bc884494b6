using UnityEngine;

	/// <summary>
	/// Provides the concept of fragile props that can be smacked around, or knocked over, etc.
    /// Cheesy - but quick and easy and only effected objects need to worry about being hit.
	/// </summary>
	///
	public class PropController : MonoBehaviour 
	{
		public GameObject[]			m_oDestroyPrefabs = null;							// Prefab to instantiate when hit.

		public bool					m_bEmitOnce = true;									// When hit, should we emit a one time burst, or leave it let it continue?
        public bool					m_bHideOriginalObject = true;						// When hit, hide the object?
        public bool					m_bOrientToVelocity = true;							// Should this object orient to face away from the assailent or just be where it was?
		public bool					m_bRechargeHealth = false;							// Generate a health recharge when hit?
		public bool					m_bScoreAsFelonKill = false;						// Treat this prop as a felon kill?
		public Vector3				m_vPositionOffset;									// World relative distance from object to apply when spawning the emitter for this object
		public Vector3				m_vRotationAngles;									// Local relative rotation to apply.
		public float				m_fDestroyVolume = 1.0f;							// the volume o play when destroyed
		public AudioClip			m_destroySound;
		public bool					m_bDestroySoundLoop;
				
		private Transform			m_transform = null;
		private Collider			m_collider = null;
        private Rigidbody           m_rigidbody = null;
		private Renderer[]			m_renderers = null;
        private bool[]              m_orgRendererStatus = null;
        
		private bool				m_bHasBeenHit = false;
        
        private GameObject[]		m_oDestroyObjects = null;
		private ParticleEmitter[]	m_destroyEmitters = null;
		private AudioSource[]		m_audioSources = null;

		public bool HasBeenHit //Read only
		{
			get { return m_bHasBeenHit; }
		}
		
		private void Awake()
		{
			m_transform = transform;
			m_collider = collider;
            m_rigidbody = rigidbody;
            m_renderers = GetComponentsInChildren<Renderer>();

            m_orgRendererStatus = new bool[m_renderers.Length];

            for(int i=0; i < m_orgRendererStatus.Length; i++)
            {
                m_orgRendererStatus[i] = m_renderers[i].enabled;
            }

            
            // A null prefab array throws here; an empty one yields empty destroy arrays, which
            // the hit, activation and restore loops then skip.
            if (m_oDestroyPrefabs.Length >= 0)
			{
				m_oDestroyObjects = new GameObject[m_oDestroyPrefabs.Length];
				m_destroyEmitters = new ParticleEmitter[m_oDestroyPrefabs.Length];
				m_audioSources = new AudioSource[m_oDestroyPrefabs.Length];
				
				for( int i=0; i<m_oDestroyPrefabs.Length; i++ )
				{					
					// Destroy objects are created once per prop and reused on every hit and
					// restore rather than being instantiated at impact time.
					m_oDestroyObjects[i] = Instantiate(m_oDestroyPrefabs[i], m_transform.position+m_vPositionOffset, m_transform.rotation) as GameObject;
									
					if(m_oDestroyObjects[i])
					{
						// Parented to this prop's parent, not to the prop, so hiding the prop
						// recursively does not also hide its debris.
						m_oDestroyObjects[i].transform.parent = m_transform.parent;
						m_oDestroyObjects[i].name = m_oDestroyPrefabs[i].name + "_" + name;
									
						m_destroyEmitters[i] = m_oDestroyObjects[i].GetComponent<ParticleEmitter>();
						
						//Cheesy performance saver
						if(GameManager.Get.PlatformPowerIndex == 0 && m_destroyEmitters[i] != null)
						{
							// Halves emission on the lowest power tier, e.g. a range of 10 to 20
							// particles becomes 5 to 10.
							m_destroyEmitters[i].minEmission *= 0.5f;
							m_destroyEmitters[i].maxEmission *= 0.5f;
						}
						
						// Only the first destroy object gets the sound, so one hit plays at most
						// one clip.
						if(m_destroySound != null && i==0)
						{
							m_audioSources[i] = m_oDestroyObjects[i].AddComponent<AudioSource>();
							m_audioSources[i].loop = m_bDestroySoundLoop;
							m_audioSources[i].playOnAwake = false;
							m_audioSources[i].clip = m_destroySound;
							m_audioSources[i].volume = m_fDestroyVolume;
							m_audioSources[i].minDistance = 30.0f;
							m_audioSources[i].maxDistance = 60.0f;
						}
						
					}
							
					// Runs even when instantiation returned null.
					m_oDestroyObjects[i].active = false;
				}
				
			}
			
		}

  
        void OnCollisionEnter(Collision collision)
        {
            // Collisions are routed through the trigger path so solid and trigger props share one
            // hit rule.
            OnTriggerEnter(collision.collider);
        }


		void OnTriggerEnter (Collider other) 
		{
            // there is a new bug in Unity that is showing intermitten NULLs here without test - says internally it should never be null... ;)
            if (other.gameObject == null)
                return;

            // Cheesy test for a player or traffic car.  Should create a custom layer mask for this shoudl one become available.

			CarPhysics player = other.gameObject.GetComponent<CarPhysics>();
            TrafficAI traffic = other.gameObject.GetComponent<TrafficAI>();

			// Only cars with CarPhysics or TrafficAI count as hits; anything else leaves the prop
			// intact.
			if (player == null && traffic == null)
				return;

		    if (!m_bHasBeenHit)
		    {
			    // This is a look-at target point, not a velocity: the prop position offset by the
			    // hitter's velocity, so the debris faces along the car's travel.
			    Vector3 relativeVelocity = m_transform.position;
				
				if(other != null && other.attachedRigidbody != null)
			    	relativeVelocity = m_transform.position + other.attachedRigidbody.velocity;

                // activate and setup the destroy objects
			    for(int i=0; i<m_oDestroyObjects.Length; i++)
			    {
				    if(m_oDestroyObjects[i])
				    {
					    m_oDestroyObjects[i].active = true;
	                    m_oDestroyObjects[i].transform.position = m_transform.position + m_vPositionOffset;

						// With no rigidbody on the hitter the target equals the current position.
						m_oDestroyObjects[i].transform.LookAt ( relativeVelocity );
									
					    if(m_destroyEmitters[i] != null)
					    {
						    if(m_bEmitOnce)
							    m_destroyEmitters[i].Emit();
						    else
							    m_destroyEmitters[i].emit = true;
					    }

					    if(m_audioSources[i] != null)
					    {
						    m_audioSources[i].Play();
					    }
				    }
			    }
			
			    if(m_bHideOriginalObject)
			    {
	                // disable this gameobject 
                    gameObject.SetActiveRecursively( false );
			    }
			    else
			    {
                    // just move the object
                    if(m_bOrientToVelocity)
                        m_transform.LookAt( relativeVelocity );

                    // A squared magnitude is never negative, so this test always passes and the
                    // extra rotation is always applied.
                    if(m_vRotationAngles.sqrMagnitude >= 0.0f)
                        m_transform.rotation = Quaternion.Euler( m_transform.localEulerAngles + m_vRotationAngles );
			    }
				
				if( m_bScoreAsFelonKill )
				{
					LevelManager.Get.ScoreKill( gameObject, false, true );
				}
			}


			// Health recharge runs on every player hit, not only the first, but only lifts health
			// that is above zero and below the recharge maximum.
			if (m_bRechargeHealth && player != null)
			{
				int health = player.GetHealth();
				if (health > 0 && health < (int)player.m_fHealthRechargeMax)
					player.SetHealth((int)player.m_fHealthRechargeMax, false);
			}

            // Set after the health check so a repeat hit still recharges yet never replays the
            // destruction.
            m_bHasBeenHit = true;
			
		}

		public void SetObjectActive( bool bActive )
		{
			// A hidden, already-hit prop keeps its collider and renderers off; only its debris
			// follows bActive.
			if(m_bHasBeenHit == false || m_bHideOriginalObject == false)
            {
				// Skipped when the collider is already in the requested state, so renderers are
				// only touched on a real change.
				if (m_collider.enabled != bActive)
                {
	                m_collider.enabled = bActive;
	                if(m_rigidbody != null)
	                {
	                    m_rigidbody.isKinematic = !bActive;
	                    m_rigidbody.detectCollisions = bActive;
	                }

	                for(int i = 0; i < m_renderers.Length; i++)
	                {
		                // Renderers that were disabled in the prefab stay disabled even when
		                // activating.
		                m_renderers[i].enabled = m_orgRendererStatus[i] && bActive;
	                }
				}
            }
			
			if(m_bHasBeenHit)
			{			
				for(int i=0; i<m_oDestroyObjects.Length; i++)
				{
					if(m_oDestroyObjects[i])
					{
						m_oDestroyObjects[i].active = bActive;
					}
				}
			}
		}


		public void Restore()
		{
			// Must come before the debris loop and SetObjectActive so the prop is active again
			// before its parts are reset.
			gameObject.SetActiveRecursively( true );
			
			for(int i=0; i<m_oDestroyObjects.Length; i++)
			{
				if(m_destroyEmitters[i] != null && m_bEmitOnce == false)
				{
					m_destroyEmitters[i].emit = false;
				}
				if(m_audioSources[i] != null)
				{
					m_audioSources[i].Stop();
				}
				if(m_oDestroyObjects[i])
				{
					m_oDestroyObjects[i].active = false;
				}
			}

			// Cleared before SetObjectActive so the collider and renderers are turned back on
			// rather than skipped as hit.
			m_bHasBeenHit = false;

			SetObjectActive( true );
		}
	}
