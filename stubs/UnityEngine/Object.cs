// Stand-in for the game engine (UnityEngine): the base object, and finding, copying and destroying objects. Plain, not the engine's code.
using System;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_bDestroyed;
		private string m_sName = "";

		public virtual string name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		internal static bool Dead(Object o)
		{
			return ReferenceEquals(o, null) || o.m_bDestroyed;
		}

		// A destroyed object equals null and converts to false, as in the engine.
		public static implicit operator bool(Object o)
		{
			return !Dead(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool bA = Dead(a);
			bool bB = Dead(b);
			return bA || bB ? bA && bB : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		internal Object CloneAsset()
		{
			Object o = (Object)MemberwiseClone();
			o.name = name + "(Clone)";
			return o;
		}

		// At the end of the frame (after fDelay seconds of game time).
		public static void Destroy(Object obj, float fDelay = 0f)
		{
			Scene.QueueDestroy(obj, fDelay);
		}

		public static void DestroyImmediate(Object obj)
		{
			Scene.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null)
			{
				go.transform.Root().m_go.m_bKeep = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] a = Scene.FindAll(type, false);
			return a.Length > 0 ? a[0] : null;
		}

		// The array is of the asked type, so `as PropController[]` works.
		public static Object[] FindObjectsOfType(Type type)
		{
			return Scene.FindAll(type, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Scene.Clone(original, position, rotation);
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string sText)
		{
			text = sText;
		}
	}
}
