// Stand-in for the game engine (UnityEngine): audio, state only (no sound). Plain, not the engine's code.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public bool playOnAwake { get; set; } = true;
		// True from Play until Stop: with no sound, a clip never ends by itself.
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		// A one-shot does not change isPlaying.
		public void PlayOneShot(AudioClip clipOneShot, float fVolumeScale)
		{
		}
	}
}
