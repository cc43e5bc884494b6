// Stand-in for the game engine (UnityEngine): host-facing hooks for the media types (not engine API). Plain, not the engine's code.
namespace UnityEngine
{
	public static partial class Engine
	{
		// Gives an Animation a state in place of an animation clip (the clips are art that is not here).
		public static AnimationState AddAnimationState(Animation animation, string sName, float fLength)
		{
			AnimationState state = new AnimationState();
			state.name = sName;
			state.length = fLength;
			animation.m_listStates.Add(state);
			return state;
		}
	}
}
