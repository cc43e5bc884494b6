/*
 * Plays a siren-equipped car's audio based on its CarPhysics state. Awake adds five AudioSources
 * to the same GameObject: looping engine, siren and skid, plus one-shot crash and ram. Update
 * eases engine pitch toward a speed-based target and drives a timed siren state machine. The siren
 * moves among fast, slow and short pip bursts through ChangeNewRandomSirenMode and
 * ChangeSirenMode, which share m_eSirenMode, m_fSirenChangeTimer and the pip counters. Crash,
 * Bump, TrafficImpact, Explode and Takedown share one cooldown, m_fCrashTimeout, while LoadSkin
 * swaps siren clips from Resources and re-enters the current siren mode so the new clips are
 * heard.
 */
using UnityEngine;

[RequireComponent(typeof(CarPhysics))]
public class CarSound : MonoBehaviour
{
    /// <summary>
    /// Inspector clips; LoadSkin can replace m_wailSound, m_sirenSound and m_sirenDieSound at run
    /// time.
    /// </summary>
    public AudioClip m_engineSound;
    public AudioClip m_wailSound;
    public AudioClip m_sirenSound;
    public AudioClip m_sirenDieSound;
    public AudioClip m_skidSound;
    public AudioClip m_crashSound;
    public AudioClip m_bumpSound;
    public AudioClip m_trafficHitASound;
    public AudioClip m_trafficHitBSound;
    public AudioClip m_ramSound;
    public AudioClip m_explodeSound;

    /// <summary>
    /// Cooldowns in seconds written into m_fCrashTimeout: the long one after Crash, Explode and
    /// Takedown, the short one after Bump and TrafficImpact.
    /// </summary>
    private const float k_fCrashInterval = 2.0f;
    private const float k_fBumpInterval = 0.5f;

    /// <summary>
    /// Off lasts 5 s, Fast and Slow last between 3 and 5 s (see ChangeSirenMode), and pips are 0.3
    /// s apart.
    /// </summary>
    private const float k_fOffSirenInterval = 5.0f;
    private const float k_fMinSirenInterval = 3.0f;
    private const float k_fMaxSirenInterval = 5.0f;
    private const float k_fPipSirenInterval = 0.3f;

    /// <summary>
    /// Suffixes for the Resources paths LoadSkin builds as skin name + "_" + suffix, e.g.
    /// "Supercop" gives "Supercop_SirenFast".
    /// </summary>
    private const string k_sSkinSoundWail = "SirenSlow";
    private const string k_sSkinSoundSiren = "SirenFast";
    private const string k_sSkinSoundSirenDie = "SirenDie";

    private CarPhysics m_carPhysics;

    private AudioSource m_engineAudio;
    private AudioSource m_sirenAudio;
    private AudioSource m_skidAudio;
    private AudioSource m_crashAudio;
    private AudioSource m_ramAudio;

    /// <summary>
    /// Time.time before which Crash, Bump, TrafficImpact and Explode stay silent; a Crash at t=10
    /// blocks them until t=12, a Bump only until t=10.5.
    /// </summary>
    private float m_fCrashTimeout;

    // create an enum of Siren modes
    public enum ESirenMode
    {
        /// <summary>
        /// Declared order gives Off=0, Fast=1, Slow=2, Pips=3, Die=4; ChangeNewRandomSirenMode does
        /// arithmetic on these values, so reordering the members changes which modes it can pick.
        /// </summary>
        k_eOff,
        k_eFast,
        k_eSlow,
        k_ePips,
        k_eDie
    }
    
    private ESirenMode m_eSirenMode;
    /// <summary>
    /// Absolute Time.time at which Update next acts on the current mode; in Pips it is the time of
    /// the next pip.
    /// </summary>
    private float m_fSirenChangeTimer;
    /// <summary>
    /// Pips already played in the current burst, compared with m_nNumPips, which ChangeSirenMode
    /// rerolls on every entry to Pips.
    /// </summary>
    private int m_nPipCount;

    public float m_fEngineVolume = 1.0f;
    public float m_fWailVolume = 1.0f;
    public float m_fSirenVolume = 1.0f;
    public float m_fSirenDieVolume = 1.0f;
    public float m_fSkidVolume = 1.0f;
    public float m_fCrashVolume = 1.0f;
    public float m_fBumpVolume = 1.0f;
    public float m_fTrafficHitAVolume = 1.0f;
    public float m_fTrafficHitBVolume = 1.0f;
    public float m_fRamVolume = 1.0f;
    public float m_fExplodeVolume = 1.0f;
    /// <summary>
    /// Engine pitch tuning read by Update: the speed scale, the speed below which full throttle
    /// gives a fixed rev pitch, that pitch, and the most the pitch may move per second.
    /// </summary>
    public float m_fSpeedPitchScale = 4.0f;
    public float m_fRevEngineMinSpeed = 40.0f;
    public float m_fRevEnginePitch = 2.0f;
    public float m_fPitchChangeSpeed = 4.0f;
    private int m_nNumPips = 3;

    private bool m_soundsPlayedHack = false;

    private void Awake()
    {
        // RequireComponent on the class guarantees this component is present.
        m_carPhysics = transform.GetComponent<CarPhysics>();

        // engine
        m_engineAudio = gameObject.AddComponent<AudioSource>();
        m_engineAudio.loop = true;
        m_engineAudio.playOnAwake = true;
        m_engineAudio.clip = m_engineSound;
        m_engineAudio.volume = m_fEngineVolume;
        // Every source gets the same rolloff distances, 100 minimum and 1000 maximum.
        m_engineAudio.minDistance = 100;
        m_engineAudio.maxDistance = 1000;


        // turn siren
        m_sirenAudio = gameObject.AddComponent<AudioSource>();
        m_sirenAudio.loop = true;
        m_sirenAudio.playOnAwake = false;
        m_sirenAudio.clip = m_wailSound;
        m_sirenAudio.volume = m_fWailVolume;
        m_sirenAudio.minDistance = 100;
        m_sirenAudio.maxDistance = 1000;

        // skid
        m_skidAudio = gameObject.AddComponent<AudioSource>();
        m_skidAudio.loop = true;
        m_skidAudio.playOnAwake = true;
        m_skidAudio.clip = m_skidSound;
        // The skid loop keeps playing once started; Skid only raises or zeroes this volume.
        m_skidAudio.volume = 0;
        m_skidAudio.minDistance = 100;
        m_skidAudio.maxDistance = 1000;

        // crash
        m_crashAudio = gameObject.AddComponent<AudioSource>();
        m_crashAudio.loop = false;
        m_crashAudio.playOnAwake = false;
        m_crashAudio.clip = m_crashSound;
        // The crash and ram sources serve PlayOneShot calls, which pass their own clip and volume.
        m_crashAudio.Stop();
        m_crashAudio.minDistance = 100;
        m_crashAudio.maxDistance = 1000;

        // ram
        m_ramAudio = gameObject.AddComponent<AudioSource>();
        m_ramAudio.loop = false;
        m_ramAudio.playOnAwake = false;
        m_ramAudio.clip = m_ramSound;
        m_ramAudio.Stop();
        m_ramAudio.minDistance = 100;
        m_ramAudio.maxDistance = 1000;

        // Tutorial levels start with the siren silent; elsewhere it starts in Fast, which also
        // sets the first change time.
        if (GameManager.Get.CurrentLevelType != GameManager.ELevelType.k_eTutorial)
        {
            ChangeSirenMode(ESirenMode.k_eFast);
        }
    }

    private void Update()
    {
        // The engine and skid loops are started once, on the first Update, and are never stopped
        // here.
        if (!m_soundsPlayedHack)
        {
            m_engineAudio.Play();
            m_skidAudio.Play();
            m_soundsPlayedHack = true;
        }
        // Example: 50 mph of a 100 mph top speed with scale 4 gives a target pitch of 2.0; at full
        // throttle below m_fRevEngineMinSpeed the target is the fixed rev pitch instead.
        float fTargetPitch = m_carPhysics.m_fSpeedMPH / m_carPhysics.m_fTopSpeedMPH * m_fSpeedPitchScale;
        if (m_carPhysics.GetThrottle() == 1 && m_carPhysics.m_fSpeedMPH < m_fRevEngineMinSpeed)
        {
            fTargetPitch = m_fRevEnginePitch;
        }

        fTargetPitch *= LevelManager.GetAudioPitch();
        // The step is clamped to m_fPitchChangeSpeed per second, so at 4 per second and 60 fps the
        // pitch moves at most about 0.067 per frame.
        float deltaPitch = Mathf.Clamp(fTargetPitch - m_engineAudio.pitch, -m_fPitchChangeSpeed * Time.deltaTime, m_fPitchChangeSpeed * Time.deltaTime);

        m_engineAudio.pitch += deltaPitch;

        #region<siren>

        // The global audio pitch is applied straight to the other sources with no easing.
        m_sirenAudio.pitch = LevelManager.GetAudioPitch();
        m_skidAudio.pitch = LevelManager.GetAudioPitch();
        m_crashAudio.pitch = LevelManager.GetAudioPitch();

        // siren stuff
        if ((GameManager.Get.CurrentLevelType == GameManager.ELevelType.k_eTutorial) || LevelManager.Get.IsGameOver())
        {
            // In tutorial or after game over the siren is stopped every frame unless it is dying,
            // so the die clip can play through.
            if (m_eSirenMode != ESirenMode.k_eDie) //(the dying player car needs the sirens going beep beep beep)
            {
                m_sirenAudio.Stop();
            }
        }
        else
        {
            // The switch has no Die case, so once dying the siren never leaves that mode through
            // Update.
            switch (m_eSirenMode)
            {
                // Off, Fast and Slow all wait for their timer and then pick another mode at
                // random.
                case ESirenMode.k_eOff:
                    if (Time.time > m_fSirenChangeTimer)
                    {
                        ChangeNewRandomSirenMode();
                    }
                    break;
                case ESirenMode.k_eFast:
                    if (Time.time > m_fSirenChangeTimer)
                    {
                        ChangeNewRandomSirenMode();
                    }
                    break;
                case ESirenMode.k_eSlow:
                    if (Time.time > m_fSirenChangeTimer)
                    {
                        ChangeNewRandomSirenMode();
                    }
                    break;
                case ESirenMode.k_ePips:
                    if (Time.time > m_fSirenChangeTimer)
                    {
                        // Example: with m_nNumPips 3, entry plays pip 1 at t, this branch replays
                        // the clip at t+0.3 and t+0.6, and the first check after t+0.9 switches to
                        // Off for 5 s.
                        if (m_nPipCount < m_nNumPips)
                        {
                            // Stop then Play restarts the clip from its beginning for each pip.
                            m_sirenAudio.Stop();
                            m_sirenAudio.Play();
                            m_nPipCount++;
                            m_fSirenChangeTimer = Time.time + k_fPipSirenInterval;
                        }
                        else
                        {
                            ChangeSirenMode(ESirenMode.k_eOff);
                        }
                    }
                    break;
            }
        }

        #endregion
    }

    #region<siren things>
    public void ChangeNewRandomSirenMode()
    {
        // Below the turning speed the siren can only drop to a pip burst; from Off or Pips the
        // call changes nothing, and from Off the timer stays expired, so Update retries every
        // frame until the car is fast enough.
        if (m_carPhysics.m_fSpeed < m_carPhysics.m_fMinSpeedToTurn)
        {
            if ((m_eSirenMode != ESirenMode.k_eOff) && (m_eSirenMode != ESirenMode.k_ePips))
            {
                ChangeSirenMode(ESirenMode.k_ePips);
            }
            
            return;
        }
        ESirenMode eMin = ESirenMode.k_eFast;
        ESirenMode eMax = ESirenMode.k_ePips;

        if (m_eSirenMode == ESirenMode.k_eOff)
        {
            eMax = ESirenMode.k_eSlow;
        }

        // Random.Range on floats can return its maximum and the cast truncates, so the pick is
        // eMin up to eMax minus one except on an exact maximum draw; from Off (range 1 to 2) that
        // is almost always Fast.
        int eNewMode = (int)Random.Range((float)eMin, (float)eMax);

        // Bumping any pick at or above the current mode skips the current mode, so the siren never
        // re-picks the mode it is in. Example: current Slow (2), pick 2 becomes 3 (Pips), pick 1
        // stays Fast. Off is not among the picks, so nothing is skipped from Off.
        if (m_eSirenMode != ESirenMode.k_eOff && eNewMode >= (int)m_eSirenMode)
        {
            eNewMode++;
        }

        // A bumped pick can reach Die, which is never chosen at random: from Pips (3 bumped to 4)
        // it becomes Fast, and from Slow (pick 3 bumped to 4) it becomes Pips.
        if (eNewMode == (int)ESirenMode.k_eDie) 
        {
            if (m_eSirenMode == ESirenMode.k_ePips)
            {
                eNewMode = (int)ESirenMode.k_eFast;
            }
            else
            {
                eNewMode = (int)ESirenMode.k_ePips;
            }
        }

        ChangeSirenMode((ESirenMode)eNewMode);
    }

    public void ChangeSirenMode(ESirenMode eNewSirenMode)
    {
        // Every case stops the current siren first, then sets what the new mode needs.
        switch (eNewSirenMode)
        {
            case ESirenMode.k_eOff:
                m_sirenAudio.Stop();
                m_fSirenChangeTimer = Time.time + k_fOffSirenInterval;
                break;
            case ESirenMode.k_eFast:
                m_sirenAudio.Stop();
                m_sirenAudio.clip = m_sirenSound;
                m_sirenAudio.volume = m_fSirenVolume;
                m_sirenAudio.Play();
                // The next change falls 3 to 5 s ahead: 3 plus a random fraction of (5 - 3).
                m_fSirenChangeTimer = Time.time + k_fMinSirenInterval + Random.value * (k_fOffSirenInterval - k_fMinSirenInterval);
                break;
            case ESirenMode.k_eSlow:
                m_sirenAudio.Stop();
                m_sirenAudio.clip = m_wailSound;
                m_sirenAudio.volume = m_fWailVolume;
                m_sirenAudio.Play();
                m_fSirenChangeTimer = Time.time + k_fMinSirenInterval + Random.value * (k_fOffSirenInterval - k_fMinSirenInterval);
                break;
            case ESirenMode.k_ePips:
                m_sirenAudio.Stop();
                // Pips reuse the wail clip, which Update restarts every 0.3 s.
                m_sirenAudio.clip = m_wailSound;
                m_sirenAudio.volume = m_fWailVolume;
                m_sirenAudio.Play();
                // Burst size is usually 1 to 3, since the float Range returns 4 only on an exact
                // maximum draw; the count starts at 1 because this call plays the first pip.
                m_nNumPips = (int)Random.Range(1.0f, 4.0f);
                m_nPipCount = 1;
                m_fSirenChangeTimer = Time.time + k_fPipSirenInterval;
                break;
            case ESirenMode.k_eDie:
                m_sirenAudio.Stop();
                m_sirenAudio.clip = m_sirenDieSound;
                m_sirenAudio.volume = m_fSirenDieVolume;
                // Die plays its clip once and sets no timer.
                m_sirenAudio.loop = false;
                m_sirenAudio.Play();
                break;
        }
        // The mode is stored after the switch, so LoadSkin can pass the current mode back in to
        // restart it.
        m_eSirenMode = eNewSirenMode;
    }
    #endregion





    public void Skid(bool bPlay, float fVolumeScale = 1.0f)
    {
        // Unity's bool check on the source is false when it is missing or destroyed, and the call
        // is then ignored.
        if (!m_skidAudio)
        {
            return;
        }

        // Example: fVolumeScale 0.5 with m_fSkidVolume 0.8 gives a volume of 0.4.
        if (bPlay)
        {
            m_skidAudio.volume = fVolumeScale * m_fSkidVolume;
        }
        else
        {
            m_skidAudio.volume = 0.0f;
        }
    }

    public void Crash()
    {
        // Held back while any earlier collision cooldown runs; a Crash then blocks all four
        // throttled sounds for 2 s.
        if (Time.time > m_fCrashTimeout)
        {
            m_crashAudio.PlayOneShot(m_crashSound, m_fCrashVolume);
            m_fCrashTimeout = Time.time + k_fCrashInterval;
        }
    }

    public void Bump()
    {
        
        // Plays only when no cooldown is running and then starts a short 0.5 s one.
        if (Time.time > m_fCrashTimeout)
        {
            m_crashAudio.PlayOneShot(m_bumpSound, m_fBumpVolume);
            m_fCrashTimeout = Time.time + k_fBumpInterval;
        }  
    }

    public void TrafficImpact()
    {
        if (Time.time > m_fCrashTimeout)
        {
            // Picks either traffic-hit clip with even odds, each at its own volume.
            if (Random.value < 0.5f)
            {
                m_crashAudio.PlayOneShot(m_trafficHitASound, m_fTrafficHitAVolume);
            }
            else
            {
                m_crashAudio.PlayOneShot(m_trafficHitBSound, m_fTrafficHitBVolume);
            }

            m_fCrashTimeout = Time.time + k_fBumpInterval;
        }
    }

    public void Explode(bool bDoSirenDie = false)
    {
        // The siren switch below runs even when the cooldown holds the explosion sound back.
        if (Time.time > m_fCrashTimeout)
        {
            m_crashAudio.PlayOneShot(m_explodeSound, m_fExplodeVolume);
            m_fCrashTimeout = Time.time + k_fCrashInterval;
        }

        if (bDoSirenDie)
        {
            ChangeSirenMode(ESirenMode.k_eDie);
        }
    }

    /// <summary>
    /// Ignores the cooldown and always plays the crash clip, then restarts the 2 s cooldown so the
    /// other collision sounds stay quiet behind it.
    /// </summary>
    public void Takedown()
    {
        m_crashAudio.PlayOneShot(m_crashSound, m_fCrashVolume);
        m_fCrashTimeout = Time.time + k_fCrashInterval;
    }

    /// <summary>
    /// Uses its own source and no cooldown, so it can overlap the collision sounds.
    /// </summary>
    public void Ram()
    {
        m_ramAudio.PlayOneShot(m_ramSound, m_fRamVolume);
    }

    #region<skins>
    public void PlayerSetSkin()
    {
        // Supercop takes precedence; with no supercop and a negative CurrentSkin, the clips stay
        // as they are.
        if (LevelManager.Get.IsSuperCopOn)
        {
            LoadSkin("Supercop");
        }
        else if (GameManager.Get.CurrentSkin >= 0)
        {
            LoadSkin(GameManager.Get.GetVehicleSkinResourceName(GameManager.Get.CurrentSkin));
        }
    }

    /// <summary>
    /// Each of the three clips is replaced only if Resources finds it, so a skin may override any
    /// subset. Afterwards the current mode is re-entered, which restarts its clip and timer: Off
    /// restarts its 5 s wait and Die replays the die clip.
    /// </summary>
    public void LoadSkin(string sSkinName)
    {
        // new wail sound
        string sWailName = sSkinName + "_" + k_sSkinSoundWail;
        AudioClip newWailSound = (AudioClip)Resources.Load(sWailName, typeof(AudioClip));
        if (newWailSound != null)
        {
            m_wailSound = newWailSound;
        }

        // new siren sound
        string sSirenName = sSkinName + "_" + k_sSkinSoundSiren;
        AudioClip newSirenSound = (AudioClip)Resources.Load(sSirenName, typeof(AudioClip));
        if (newSirenSound != null)
        {
            m_sirenSound = newSirenSound;
        }

        // new siren die sound
        string sSirenDieName = sSkinName + "_" + k_sSkinSoundSirenDie;
        AudioClip newSirenDieSound = (AudioClip)Resources.Load(sSirenDieName, typeof(AudioClip));
        if (newSirenDieSound != null)
        {
            m_sirenDieSound = newSirenDieSound;
        }

        // restart playing the siren sound with current mode
        ChangeSirenMode(m_eSirenMode);
    }
    #endregion
}
