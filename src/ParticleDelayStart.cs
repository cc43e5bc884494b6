/*
 * Keeps the particle emitter off for DelayStart seconds after start, then turns emission on.
 */
using UnityEngine;
using System.Collections;

public class ParticleDelayStart : MonoBehaviour {
	public float DelayStart = 0.25f;
	// Use this for initialization
	IEnumerator Start () {
		particleEmitter.emit = false;
		yield return new WaitForSeconds (DelayStart);
		particleEmitter.emit = true;
	}
}
