// Stand-in for the game engine (UnityEngine): particles, state only (nothing is emitted or drawn). Plain, not the engine's code.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
		public float minEnergy { get; set; }
		public float maxEnergy { get; set; }
		public float minSize { get; set; }
		public float maxSize { get; set; }
		public Vector3 localVelocity { get; set; }
		public Vector3 worldVelocity { get; set; }

		// No particles are simulated.
		public void Emit()
		{
		}

		public void Emit(Vector3 vPosition, Vector3 vVelocity, float fSize, float fEnergy, Color color, float fRotation, float fAngularVelocity)
		{
		}

		public void ClearParticles()
		{
		}
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation { get; set; } = new Color[5];
	}

	public class ParticleSystem : Component
	{
		// The art's duration is not here: a played system counts as alive for this long.
		private const float k_fDuration = 1f;
		private bool m_bPlaying;
		private float m_fStartTime;

		public float startRotation { get; set; }
		public bool isPlaying { get { return m_bPlaying && Time.time - m_fStartTime < k_fDuration; } }

		public void Play()
		{
			m_bPlaying = true;
			m_fStartTime = Time.time;
		}

		public void Stop() { m_bPlaying = false; }
		public void Clear() { }
		public bool IsAlive() { return isPlaying; }
	}
}
