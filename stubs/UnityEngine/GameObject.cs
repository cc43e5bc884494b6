// Stand-in for the game engine (UnityEngine): game objects and their components. Plain, not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_lComponents = new List<Component>();
		internal Transform m_transform;
		internal bool m_bActiveSelf = true;
		internal bool m_bTemplate;
		internal bool m_bKeep;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject(string sName)
		{
			name = sName;
			m_transform = (Transform)Scene.AddRaw(this, typeof(Transform));
			Scene.g_lObjects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public bool activeSelf { get { return m_bActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_bActiveSelf && (m_transform.m_parent == null || m_transform.m_parent.m_go.activeInHierarchy); }
		}

		// The old flag: reads activeInHierarchy, writes SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool bValue)
		{
			if (m_bActiveSelf == bValue)
			{
				return;
			}
			bool bWas = activeInHierarchy;
			m_bActiveSelf = bValue;
			if (activeInHierarchy != bWas && !m_bTemplate)
			{
				Scene.Activated(this, !bWas);
			}
		}

		public void SetActiveRecursively(bool bValue)
		{
			SetActive(bValue);
			foreach (Transform t in m_transform.m_lChildren.ToArray())
			{
				t.m_go.SetActiveRecursively(bValue);
			}
		}

		// A name with '/' is a path: an object with the first name, then children by name.
		public static GameObject Find(string sName)
		{
			string[] aPath = sName.Trim('/').Split('/');
			foreach (GameObject go in Scene.g_lObjects)
			{
				if (go.name != aPath[0] || !Scene.IsLive(go))
				{
					continue;
				}
				Transform t = go.m_transform;
				for (int i = 1; t != null && i < aPath.Length; ++i)
				{
					t = t.Child(aPath[i]);
				}
				if (t != null && t.m_go.activeInHierarchy)
				{
					return t.m_go;
				}
			}
			return null;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Types whose requirements are being added (two scripts may require each other).
		private static readonly List<Type> g_lAdding = new List<Type>();

		public Component AddComponent(Type type)
		{
			g_lAdding.Add(type);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (!r.m_type.IsAbstract && GetComponent(r.m_type) == null && !g_lAdding.Contains(r.m_type))
				{
					AddComponent(r.m_type);
				}
			}
			g_lAdding.Remove(type);
			Component c = Scene.AddRaw(this, type);
			Scene.InitFields(c, typeof(Component), 0);
			if (c is MonoBehaviour mb && !m_bTemplate && activeInHierarchy)
			{
				Scene.Wake(mb);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_lComponents)
			{
				if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] a = GetComponentsInChildren<T>();
			return a.Length > 0 ? a[0] : null;
		}

		// This object and, depth first, its children that are active themselves.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> l = new List<T>();
			Collect(l);
			return l.ToArray();
		}

		private void Collect<T>(List<T> l) where T : Component
		{
			foreach (Component c in m_lComponents)
			{
				if (c is T t && !c.m_bDestroyed)
				{
					l.Add(t);
				}
			}
			foreach (Transform t in m_transform.m_lChildren)
			{
				if (t.m_go.m_bActiveSelf)
				{
					t.m_go.Collect(l);
				}
			}
		}

		// Calls the method of that name (0 or 1 parameter, any visibility) on every script here.
		public void SendMessage(string sMethodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool bFound = false;
			// Sent whether or not this object is active, unlike Unity, which sends no messages to
			// inactive objects.
			foreach (Component c in m_lComponents.ToArray())
			{
				if (c is MonoBehaviour mb && !c.m_bDestroyed)
				{
					bFound |= Scene.Call(mb, sMethodName, value);
				}
			}
			if (!bFound && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + sMethodName + " has no receiver!");
			}
		}
	}
}
