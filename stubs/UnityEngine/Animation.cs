// Stand-in for the game engine (UnityEngine): animations, state only (nothing moves). Plain, not the engine's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TrackedReference
	{
	}

	public class AnimationState : TrackedReference
	{
		private float m_fTime;
		private float m_fStartTime;
		internal bool m_bPlaying;

		public string name { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; set; } = 1f;

		// While playing, the time runs on with Time.time.
		public float time
		{
			get { return m_bPlaying ? m_fTime + (Time.time - m_fStartTime) * speed : m_fTime; }
			set { m_fTime = value; m_fStartTime = Time.time; }
		}

		internal bool IsRunning { get { return m_bPlaying && time < length; } }

		internal void Run(bool bPlay)
		{
			m_fTime = bPlay && time >= length ? 0f : time;
			m_fStartTime = Time.time;
			m_bPlaying = bPlay;
		}
	}

	// The clips are art that is not here: the host gives an Animation its states (name and length)
	// through Engine.AddAnimationState. Play runs the first (default) state, and isPlaying stays true
	// for that state's length; nothing is sampled or moved.
	public class Animation : Behaviour, IEnumerable
	{
		internal List<AnimationState> m_listStates = new List<AnimationState>();

		public bool isPlaying { get { return m_listStates.Exists(s => s.IsRunning); } }

		public bool Play()
		{
			if (m_listStates.Count == 0)
			{
				return false;
			}
			m_listStates[0].Run(true);
			return true;
		}

		// Stopping also rewinds.
		public void Stop()
		{
			foreach (AnimationState state in m_listStates)
			{
				state.Run(false);
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_listStates)
			{
				state.time = 0f;
			}
		}

		// Nothing to sample.
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return m_listStates.GetEnumerator();
		}
	}
}
