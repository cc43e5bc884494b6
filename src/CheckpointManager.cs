using UnityEngine;

// Checkpoints of a tutorial state, passed in order by the player's car. Only the next one is shown.
public class CheckpointManager
{
	// Used for a checkpoint that has no collider.
	private const float k_fCheckpointRadius = 5.0f;

	public event System.Action LastCheckpointHit;

	private GameObject[] m_aoCheckpoints;
	private int m_nNext = 0;

	public CheckpointManager(GameObject[] aoCheckpoints)
	{
		m_aoCheckpoints = aoCheckpoints;
		for (int i = 0; i < m_aoCheckpoints.Length; ++i)
		{
			m_aoCheckpoints[i].SetActive(i == 0);
		}
	}

	public void Update()
	{
		GameObject oPlayer = LevelManager.GetPlayer1();
		if (m_nNext >= m_aoCheckpoints.Length || oPlayer == null || !IsPassed(m_aoCheckpoints[m_nNext], oPlayer.transform.position))
		{
			return;
		}

		m_aoCheckpoints[m_nNext].SetActive(false);
		++m_nNext;
		if (m_nNext < m_aoCheckpoints.Length)
		{
			m_aoCheckpoints[m_nNext].SetActive(true);
		}
		else if (LastCheckpointHit != null)
		{
			LastCheckpointHit();
		}
	}

	// Within the collider's bounds, or the radius, on the ground plane.
	private bool IsPassed(GameObject oCheckpoint, Vector3 vCar)
	{
		Collider collider = oCheckpoint.GetComponentInChildren<Collider>();
		if (collider != null)
		{
			Bounds bounds = collider.bounds;
			vCar.y = bounds.center.y;
			return bounds.Contains(vCar);
		}

		Vector3 vOffset = vCar - oCheckpoint.transform.position;
		vOffset.y = 0.0f;
		return vOffset.sqrMagnitude < k_fCheckpointRadius * k_fCheckpointRadius;
	}
}
