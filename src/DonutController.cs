/*
 * Marks a donut collected the first time a player touches it, by trigger or collision, and reports
 * it to LevelManager for scoring only once.
 */
using UnityEngine;

public class DonutController : MonoBehaviour {
	
	private bool m_bHasBeenCollected;

	public bool HasBeenCollected 
	{ 
		get 
		{ 
			return m_bHasBeenCollected;
		} 
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		OnTriggerEnter(collision.collider);
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if( m_bHasBeenCollected )
		{
			return;
		}
		
		if( LevelManager.Get.IsAPlayer(other.gameObject) )
		{
			LevelManager.Get.ScoreDonutPiece(this);
			m_bHasBeenCollected = true;
		}
	}
}
