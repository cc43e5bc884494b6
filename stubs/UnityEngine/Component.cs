// Stand-in for the game engine (UnityEngine): components, behaviours and scripts. Plain, not the engine's code.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_go;
		internal bool m_bAwoken;
		internal bool m_bStarted;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go.m_transform; } }
		public Rigidbody rigidbody { get { return m_go.GetComponent<Rigidbody>(); } }
		public Collider collider { get { return m_go.GetComponent<Collider>(); } }
		public Renderer renderer { get { return m_go.GetComponent<Renderer>(); } }
		public ParticleEmitter particleEmitter { get { return m_go.GetComponent<ParticleEmitter>(); } }

		public override string name
		{
			get { return m_go.name; }
			set { m_go.name = value; }
		}

		public string tag
		{
			get { return m_go.tag; }
			set { m_go.tag = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return m_go.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return m_go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_go.GetComponentsInChildren<T>();
		}

		public void SendMessage(string sMethodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_go.SendMessage(sMethodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
				{
					return;
				}
				m_bEnabled = value;
				if (this is MonoBehaviour mb && m_bAwoken && !m_bDestroyed && m_go.activeInHierarchy)
				{
					Scene.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	/// <summary>
	/// Unlike Unity's MonoBehaviour, this stub has only StartCoroutine with an IEnumerator: there
	/// is no overload taking a method name, and no StopCoroutine, StopAllCoroutines or Invoke.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		// Runs to the first yield now; the rest in the frames after.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scene.StartCoroutine(this, routine);
		}
	}
}
