/*
 * Keeps a fixed pool of inactive props and, while the level reports this object alive, reuses the
 * slots in turn at random intervals. On each turn the next prop is reset through its
 * PropController if it has one, placed at an offset, given a random rotation and activated.
 */
using System;
using UnityEngine;

public class PropGenerator : MonoBehaviour 
{
	public GameObject[]	m_oPropPrefabs	= null;				// List of different type props to use instead of just one.

	public int          m_nPropPoolSize = 16;
	public Vector3		m_vGeneratorOffset = new Vector3( 0.0f, 1.0f, -5.0f );
	public float		m_fMinInterval = 0.1f;
	public float		m_fMaxInterval = 1.0f;

	private GameObject[]		m_oPropPool = null;
	private PropController[]	m_propControllers = null;
    private int				m_nNextProp = 0;
	private float			m_fNextGenTime;					// Seconds until time to generate a new prop.


	void Awake()
	{
		// With no prefabs or a pool size of zero or less, the component disables itself, so Update
		// never runs without a pool.
		if(m_oPropPrefabs == null || m_oPropPrefabs.Length == 0 || m_nPropPoolSize <= 0)
		{
			this.enabled = false;
			return;
		}

		// Cycle through the props and create the pool
		int nPropPrefabIndex = 0;

		m_oPropPool = new GameObject[m_nPropPoolSize];
		m_propControllers = new PropController[m_nPropPoolSize];

		for(int i=0; i < m_oPropPool.Length; i++ )
		{
			if(m_oPropPrefabs[nPropPrefabIndex] != null)
			{
				m_oPropPool[i] = Instantiate(m_oPropPrefabs[nPropPrefabIndex], transform.position, transform.rotation) as GameObject;
				m_oPropPool[i].SetActiveRecursively(false);

				m_propControllers[i] = m_oPropPool[i].GetComponent<PropController>();
			}

			// Prefabs repeat in order, so three prefabs fill a pool of 16 as 0,1,2,0,1,… A null
			// prefab leaves its slot empty.
			nPropPrefabIndex = (nPropPrefabIndex + 1) % m_oPropPrefabs.Length;
		}
	}

	void Update()
	{
		if(LevelManager.Get.IsAlive(gameObject) == false)
			return;
			
		// create the next prop in our pool?
		if(Time.time > m_fNextGenTime)
		{
			if(m_oPropPool[m_nNextProp] != null)
			{
				if(m_propControllers[m_nNextProp] != null)
					m_propControllers[m_nNextProp].Restore();

				// The offset is applied along this object's right, up and forward axes, so
				// (0,1,-5) puts the prop one unit up and five units behind.
				Vector3 position = transform.position + transform.right * m_vGeneratorOffset.x + transform.up * m_vGeneratorOffset.y + 
                                                        transform.forward * m_vGeneratorOffset.z;

				m_oPropPool[m_nNextProp].transform.position = position;

				m_oPropPool[m_nNextProp].transform.rotation = Quaternion.Euler( UnityEngine.Random.value * 360.0f, 
					UnityEngine.Random.value * 360.0f,
					UnityEngine.Random.value * 360.0f );
				
				m_oPropPool[m_nNextProp].SetActiveRecursively(true);
			}
			
			m_nNextProp = (m_nNextProp+1) % m_oPropPool.Length;
			// For example, a min of 0.1, a max of 1.0 and a Random.value of 0.5 give a 0.55 s
			// wait.
			m_fNextGenTime = Time.time + m_fMinInterval + UnityEngine.Random.value * (m_fMaxInterval-m_fMinInterval);
		}

	}

}
