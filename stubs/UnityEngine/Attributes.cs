// Stand-in for the game engine (UnityEngine): script attributes and small enums. Plain, not the engine's code.
using System;

namespace UnityEngine
{
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string sMenu)
		{
		}
	}

	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string sItem)
		{
		}
	}

	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float fMin, float fMax)
		{
		}
	}

	// AddComponent adds the named component first (attributes on base classes count too).
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_type;

		public RequireComponent(Type type)
		{
			m_type = type;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public enum DeviceOrientation
	{
		LandscapeLeft = 3,
		LandscapeRight = 4
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope
	{
		Global,
		FriendsOnly
	}

	public enum TimeScope
	{
		Today,
		Week,
		AllTime
	}
}
