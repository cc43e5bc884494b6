using UnityEngine;

public class SmoothFollowTarget : MonoBehaviour 
{
	public Transform m_vTargetPos; 
	Vector3[] m_vTargetPosArray;
	int m_iArrayID;
	public bool UseSmoothing;	
	public bool UseRigidbody;

	public Vector3 Offset = Vector3.zero;
	public int 	m_iSmoothAmount = 10;

	public bool UseLookAt = true;

	/// <summary>
	/// m_iSmoothAmount must be at least 1, or the modulo walk and the average below fail.
	/// </summary>
	void Awake () 
	{
		// init to vectorZero
		m_vTargetPosArray = new Vector3[m_iSmoothAmount];
	}
	
	// Update is called no matter what. 
	//  updating the camera position must be called after updating the player position 
	//    so we call in LateUpdate, which waits until every Update is finished before executing
	void LateUpdate () 
	{
		Vector3 vTargetPos = m_vTargetPos.position;
		Quaternion qTargetRotation = m_vTargetPos.rotation;

		if(UseSmoothing)
		{
			Vector3 vTargetPosTemp =  Vector3.zero;
			
			// iterate 
			if(m_iArrayID == m_vTargetPosArray.Length-1)
			{
				m_iArrayID = 0;
			}
			else
			{
				m_iArrayID ++;
			}
			
			// fill the array
			m_vTargetPosArray[m_iArrayID] = vTargetPos; 
		
			for(int i = 0; i < m_vTargetPosArray.Length; i++)
			{
				// if it is an empty vector3
				if(m_vTargetPosArray[i] == Vector3.zero )
				{
					vTargetPosTemp += vTargetPos;	
				}
				else
				{
					vTargetPosTemp += m_vTargetPosArray[i];
				}
			}
			//average
			vTargetPosTemp /= (float)m_vTargetPosArray.Length;
	
			vTargetPos = vTargetPosTemp;
		}
		
		if(UseRigidbody)
		{
			// MovePosition lets physics interpolate the move when the camera has a rigidbody.
			rigidbody.MovePosition(vTargetPos + Offset);
		}
		else
		{
			transform.position = vTargetPos + Offset;
		}
		
		if(UseLookAt)
		{
			// Looks at the smoothed point without the offset, so the camera aims at the target
			// itself.
			transform.LookAt(vTargetPos);
		}
		else
		{
			transform.rotation = qTargetRotation;
		}
	}
}
