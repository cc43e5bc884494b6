using UnityEngine;

/// <summary>
/// This component is used to trigger an MB or Maya animation on one or more target objects.
/// WARNING: Characters will jump to the last position of an animation as it is triggered/interrupted
/// in a cutscene, so the last frame of the cutscene should be designed for this i.e. It will look
/// better if their ghost/companion has been hidden before the animation starts and the camera is
/// positioned/fading appropriately at the end of the cutscene.
/// </summary>
public class Cutscene : MonoBehaviour
{
	/* Declarations */
	// Constants
	const float k_fMayaFocalLengthScale = 0.001f;
	const float k_fMayaApertureVSize = 0.024002999f;
	// Enumerations
	[System.Serializable]
	public enum EActorType {
		k_eTransformOnly,
		k_eCamera
	};
	public enum EPlaybackState {
		k_eStopped,
		k_ePlaying
	};
	// Classes
	[System.Serializable]
	public class Actor
	{
		// Inspector
		public EActorType m_eActorType;
		public GameObject m_oGameObject;
		public GameObject m_oTransformLocator;
		public GameObject m_oMetaDataLocator;

		// Hidden
		[System.NonSerialized] public Vector3 m_vLastPos;
	};
	[System.Serializable]
	public class Sound
	{
		// Inspector
		public AudioClip m_audioClip;
		public float m_fVolume;
	};

	/* Exposed */
	// Inspector
	public GameObject m_oAnimationRoot;
	public bool m_bCameraRelative;
	public Actor[] m_actors;
	public Sound[] m_sounds;

	// Private
	private AudioSource m_audioSource;
    private EPlaybackState m_ePlaybackState;
    private Animation m_motionAnimation;
	private Animation m_eventAnimation;
	bool m_bComputeVelocities = true;
	
	/* Startup */

	void Awake ()
	{
		// Returning here leaves the audio source and both animations unset.
		if (m_oAnimationRoot == null)
		{
			Debug.LogError("Cutscene " + name + " has no animation root so cannot play.");
			return;
		}
		
		// Add audio source dynamically as Unity would add it dozens of times in the editor if it was explicitly added in the inspector
		// because we need an audio source on the gameobject but not explicitly on the camera
		m_audioSource = gameObject.AddComponent<AudioSource>();
		m_audioSource.loop = false;
		m_audioSource.playOnAwake = false;
		m_audioSource.Stop();
		
		// Motion clips live on the animation root; event clips live on this object.
		m_motionAnimation = m_oAnimationRoot.GetComponent<Animation>();
		m_eventAnimation = GetComponent<Animation>();
	}

	/* Updates */

	void Update()
	{
		switch (m_ePlaybackState)
		{
			case EPlaybackState.k_eStopped:
			{
				break;
			}
			
			case EPlaybackState.k_ePlaying:
			{
				foreach (Actor actor in m_actors)
				{
					// Skip this actor if there is no actor there.
					if (actor.m_oGameObject)
					{
						if (actor.m_oTransformLocator)
						{
							// If this is a rigid body, track its velocity, and kill non-animated velocity (meta animation stuff)
							if (actor.m_oGameObject.rigidbody != null)
							{
								// Velocity is derived only once a previous position exists and
								// time has advanced. A zero last position counts as unset, so a
								// locator exactly at the origin yields zero velocity for that
								// frame. A zero deltaTime would otherwise divide by zero.
								if (m_bComputeVelocities && actor.m_vLastPos.sqrMagnitude > 0f && Time.deltaTime > 0f)
								{
									Vector3 vVelocity = actor.m_oTransformLocator.transform.position - actor.m_vLastPos;
									actor.m_oGameObject.rigidbody.velocity = vVelocity / Time.deltaTime;
								}
								// Always clear velocity at Play and Stop to reduce abruptness
								else
								{
									actor.m_oGameObject.rigidbody.velocity = Vector3.zero;
								}
									
								// Stored after the velocity is computed, so the next frame
								// differences against this frame's locator position.
								actor.m_vLastPos = actor.m_oTransformLocator.transform.position;
							}

							actor.m_oGameObject.transform.position = actor.m_oTransformLocator.transform.position;
							actor.m_oGameObject.transform.rotation = actor.m_oTransformLocator.transform.rotation;
						}
						
						// Camera actors face opposite to their locator's forward axis, keeping its
						// up axis. When camera relative, the gameplay camera target's position is
						// added on top of the locator position copied above.
						if (actor.m_eActorType == EActorType.k_eCamera)
						{
							// If we're camera relative, take the gameplay mode's camera position and add ours to it.
							if (m_bCameraRelative && LevelManager.GetCameraScript().m_tTarget != null)
							{
								actor.m_oGameObject.transform.position += LevelManager.GetCameraScript().m_tTarget.position;
							}
						
							// Rotation
							if (actor.m_oTransformLocator)
							{
								actor.m_oGameObject.transform.rotation = Quaternion.LookRotation(-actor.m_oTransformLocator.transform.forward, actor.m_oTransformLocator.transform.up);
							}
							
							if (actor.m_oMetaDataLocator)
							{
								// Copy FOV from the metadata locator's scale (focal length)
								// Worry not about the half-vertical-angle, FOV is guaranteed to be the true vertical angle of this camera
								Camera oCamera = actor.m_oGameObject.camera;
								float scale = actor.m_oMetaDataLocator.transform.lossyScale.z * k_fMayaFocalLengthScale;
								// Example: a metadata scale z of 35 gives scale 0.035, so vFOV = 2
								// * atan(0.024003 / 0.07) ≈ 2 * 18.9° ≈ 37.9° vertical.
								float vFOV = 2 * Mathf.Atan(k_fMayaApertureVSize / (2 * scale)) * Mathf.Rad2Deg;
								oCamera.fieldOfView = vFOV;
							}
						}
					}
				}
				
				// Kill rigidbody velocity when the animation ends, i.e. we clear it when the playbackstate goes to stopped
				if ((m_motionAnimation == null || !m_motionAnimation.isPlaying) && (m_eventAnimation == null || !m_eventAnimation.isPlaying))
				{
					// This also fires when neither animation exists, so such a cutscene stops on
					// its first update.
					Stop();
				}
				break;
			}
		}
	}
	
	/* Public */

	private void PlaySoundEvent(int nAudioClipIndex)
	{
		// Indices at or past the array length, or slots without a clip, play nothing.
		if (m_sounds.Length <= nAudioClipIndex || m_sounds[nAudioClipIndex].m_audioClip == null)
			return;


		m_audioSource.PlayOneShot(m_sounds[nAudioClipIndex].m_audioClip, 1.0f);
	}


	public void Play()
	{
		if (m_motionAnimation != null)
		{
			// Rewind makes Play restart from the beginning. Resume skips it and continues from the
			// current time.
			m_motionAnimation.Rewind();
			m_motionAnimation.Play();
		}

		if (m_eventAnimation != null)
		{
			m_eventAnimation.Rewind();
			m_eventAnimation.Play();
		}

		foreach (Actor actor in m_actors)
		{
			actor.m_vLastPos = Vector3.zero;
		}

		m_ePlaybackState = EPlaybackState.k_ePlaying;
	}

	
	public void Resume()
	{
		if (m_motionAnimation != null)
        {
			m_motionAnimation.Play();
		}

		if (m_eventAnimation != null)
        {
			m_eventAnimation.Play();
		}

		m_ePlaybackState = EPlaybackState.k_ePlaying;
	}

	
	public void Stop()
	{
		if (m_motionAnimation != null)
        {
			m_motionAnimation.Stop();
		}

		if(m_eventAnimation != null)
        {
			m_eventAnimation.Stop();
		}

		// Kill rigidbody velocity
		foreach(Actor actor in m_actors)
		{
			// Kill rigidbody velocity
			if(actor.m_oGameObject != null && actor.m_oTransformLocator != null && actor.m_oGameObject.rigidbody != null)
			{
				// Resetting the last position makes the next velocity start from where the actor
				// now is.
				actor.m_oGameObject.rigidbody.velocity = Vector3.zero;
				actor.m_oGameObject.rigidbody.angularVelocity = Vector3.zero;
				actor.m_vLastPos = actor.m_oTransformLocator.transform.position;
			}
		}

		m_ePlaybackState = EPlaybackState.k_eStopped;
	}

	public void Skip(float fTimeFromEnd = 0.0f)
	{
		// Example: a longest clip of 10s and fTimeFromEnd 2 gives 8s. A 5s clip is clamped to its
		// own length of 5.
		float fEndTime = GetDuration() - fTimeFromEnd;
		
		if (m_motionAnimation != null)
		{
			// Sample the end of the motion animation skipping velocity calculations
			foreach(AnimationState state in m_motionAnimation)
			{
				state.time = Mathf.Min(fEndTime, state.length);
			}
			m_motionAnimation.Sample();
		}

		if (m_eventAnimation != null)
		{
			foreach(AnimationState state in m_eventAnimation)
			{
				state.time = Mathf.Min(fEndTime, state.length);
			}
			m_eventAnimation.Sample();
		}

		// Disable velocity calculations for this frame
		m_bComputeVelocities = false;
		Update();
		// Velocities are off only for the forced update, so the skip jump is not turned into a
		// large velocity. The camera script's LateUpdate below then applies the new camera
		// position without waiting a frame.
		m_bComputeVelocities = true;

		// Apply camera position
		LevelManager.GetCameraScript().LateUpdate();
	}


	public bool IsFinished()
	{
		// A cutscene that was never started also counts as finished.
		if (m_ePlaybackState == EPlaybackState.k_eStopped)
        {
			return true;
		}

		return false;
	}


	/// <summary>
	/// Longest clip across both animations, or 0 when there are none.
	/// </summary>
	public float GetDuration()
	{
		float fMotionDuration = 0.0f;

		if (m_motionAnimation != null)
        {
			foreach(AnimationState state in m_motionAnimation)
			{
				if (state.length > fMotionDuration)
                {
					fMotionDuration = state.length;
				} 
			}
		}


		float fEventDuration = 0.0f;
        if (m_eventAnimation != null)
        {
			foreach (AnimationState state in m_eventAnimation)
			{
				if (state.length > fEventDuration)
                {
					fEventDuration = state.length;
				}
			}
		}
	

		return Mathf.Max(fMotionDuration, fEventDuration);
	}

	
	public float GetTimeFromEnd()
	{
		if (m_ePlaybackState == EPlaybackState.k_eStopped)
        {
			return 0.0f;
		}

		// Motion
		float fMotionDuration = 0.0f;
		// Only an animation that is still playing contributes remaining time.
		if (m_motionAnimation != null && m_motionAnimation.isPlaying)
        {
			foreach(AnimationState state in m_motionAnimation)
			{
				float fTimeFromEnd = state.length - state.time;
				if (fTimeFromEnd > fMotionDuration)
                {
					fMotionDuration = fTimeFromEnd;
				}
			}
		}
		
		// Events
		float fEventDuration = 0.0f;
		if (m_eventAnimation != null && m_eventAnimation.isPlaying)
        {
			foreach(AnimationState state in m_eventAnimation)
			{
				float fTimeFromEnd = state.length - state.time;
				if (fTimeFromEnd > fEventDuration)
                {
					fEventDuration = fTimeFromEnd;
				}
			}
		}
	
		return Mathf.Max(fMotionDuration, fEventDuration);
	}
	
	/*****
	 * @brief Clones refer to the model or the top level of its entity
	 *****/
	public bool IsControlling(GameObject oObject)
	{
		// Null cannot be controlled.
		if (oObject == null)
		{
			return false;
		}
		
		// Matches an actor's object or its direct parent only, not further ancestors.
		foreach (Actor actor in m_actors)
		{
			// Clones/entities of any type in the cutscene.
			if (actor != null && actor.m_oGameObject == oObject)
			{
				return true;
			}
			
			// The object is the parent of an actor in the cutscene.
			if (actor != null && actor.m_oGameObject != null && actor.m_oGameObject.transform.parent != null && actor.m_oGameObject.transform.parent.gameObject == oObject)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public bool SwitchObject(GameObject oOldObject, GameObject oNewObject)
	{
		// Can't switch with null
		if (oOldObject == null || oNewObject == null)
		{
			return false;
		}
		
		foreach (Actor actor in m_actors)
		{
			// Only the first actor holding the old object is switched.
			if (actor != null && actor.m_oGameObject == oOldObject)
			{
				actor.m_oGameObject = oNewObject;
				return true;
			}
		
		}
		
		return false;
	}
}
