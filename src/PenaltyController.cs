using UnityEngine;

public class PenaltyController : MonoBehaviour
{
	public float m_fTimePenalty = 1.0f;

    private bool m_bHasBeenHit = false;

    // Note - wish to use a collider here, but not a rigid body on the hit object, so that it wall's don't go crashing through it.

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first player contact applies the penalty; later hits, including from other
        // players, are ignored.
        if (m_bHasBeenHit)
            return;

        if (LevelManager.Get.IsAPlayer(collision.gameObject))
        {
            // The flag is set only after a player hit, so contacts with non-player objects never
            // use up the penalty.
            LevelManager.Get.ApplyTimePenalty(m_fTimePenalty);

            m_bHasBeenHit = true;
        }
    }
}
