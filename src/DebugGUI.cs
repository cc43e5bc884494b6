using UnityEngine;

public class DebugGUI : MonoBehaviour
{
	private IngameHUD m_ingameHUD;

	private float m_fAccum = 0.0f;
	private int m_nFrames = 0;
	// how often should the number update
	public float m_fUpdateInterval = 1.0f;
	
	private float m_fTimeleft;

	private double m_dLastSample = 0.0f;
	private int m_nGotIntervals = 0;
	
	// Variable for the FPS.
	private float m_fFPS = 15.0f;
	
	// Use this for initialization.
	void Awake()
	{
		GameObject oHUD = this.gameObject;
		// private reference to IngameHUD
		m_ingameHUD = oHUD.GetComponent<IngameHUD>();

		// The overlay runs only when this is a debug build and the debug GUI flag is on; otherwise
		// it is disabled.
		if( (Debug.isDebugBuild && GameManager.Get.IsDebugGUIOn) == false )
		{
			enabled = false;
		}
	}

	// Update is called once per frame.
	void LateUpdate()
	{
		m_nFrames += 1;

		double dCurRealTimeSinceStartup = 
			(double)Time.realtimeSinceStartup;

		float fTimeSinceLast = (float)(dCurRealTimeSinceStartup-m_dLastSample);
		m_dLastSample = dCurRealTimeSinceStartup;
		
		m_fTimeleft -= fTimeSinceLast;
		// Sums per-frame instantaneous FPS; dividing by the frame count gives the mean. At two
		// frames of 0.02 s each, the sum is 100 and the mean is 50.
		m_fAccum += 1.0f/fTimeSinceLast;
		
		if( m_fTimeleft <= 0.0f )
		{
			// FPS
			m_fFPS = m_fAccum / (float)m_nFrames;
			
			// Interval ended - start new interval
			m_fTimeleft = m_fUpdateInterval;
			m_fAccum = 0.0f;
			m_nFrames = 0;
			++m_nGotIntervals;
		}
		
		m_ingameHUD.SetClockTime(m_fFPS);
	}
}
