// Stand-in for the game engine (UnityEngine): the scene's objects, their messages, life cycle, coroutines, copies and destruction. Plain, not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal static List<GameObject> g_lObjects = new List<GameObject>();
		internal static List<Coroutine> g_lCoroutines = new List<Coroutine>();
		private static List<KeyValuePair<Object, float>> g_lDestroy = new List<KeyValuePair<Object, float>>();
		private static Dictionary<(Type, string), MethodInfo> g_dMethods = new Dictionary<(Type, string), MethodInfo>();
		private const int k_nMaxDepth = 7;

		internal static bool IsLive(GameObject go)
		{
			return !go.m_bDestroyed && !go.m_bTemplate && go.activeInHierarchy;
		}

		internal static bool IsLive(Component c)
		{
			return !c.m_bDestroyed && IsLive(c.m_go) && (!(c is Behaviour b) || b.m_bEnabled);
		}

		// Silently forgets everything (Engine.Reset).
		internal static void Clear()
		{
			foreach (GameObject go in g_lObjects)
			{
				go.m_bDestroyed = true;
				go.m_lComponents.ForEach(c => c.m_bDestroyed = true);
			}
			g_lObjects.Clear();
			g_lCoroutines.Clear();
			g_lDestroy.Clear();
		}

		// ---- messages ----

		// The method of that name with 0 or 1 parameter, any visibility, on the class or its bases.
		private static MethodInfo Method(Type type, string sName)
		{
			if (g_dMethods.TryGetValue((type, sName), out MethodInfo m))
			{
				return m;
			}
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == sName && mi.GetParameters().Length <= 1)
					{
						m = mi;
						break;
					}
				}
			}
			g_dMethods[(type, sName)] = m;
			return m;
		}

		// Calls the message if the script has it (an IEnumerator result runs as a coroutine); an
		// exception is logged, as the engine does, and the frame goes on.
		internal static bool Call(MonoBehaviour mb, string sName, object arg = null)
		{
			MethodInfo m = Method(mb.GetType(), sName);
			if (m == null)
			{
				return false;
			}
			ParameterInfo[] aParams = m.GetParameters();
			object[] aArgs = null;
			if (aParams.Length == 1)
			{
				Type t = aParams[0].ParameterType;
				aArgs = new object[] { arg == null && t.IsValueType ? Activator.CreateInstance(t) : arg };
			}
			try
			{
				if (m.Invoke(mb, aArgs) is IEnumerator routine)
				{
					StartCoroutine(mb, routine);
				}
			}
			catch (Exception e)
			{
				Debug.LogError((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
			}
			return true;
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject go in g_lObjects)
			{
				if (IsLive(go))
				{
					foreach (Component c in go.m_lComponents)
					{
						if (c is MonoBehaviour mb && mb.m_bEnabled && !c.m_bDestroyed)
						{
							l.Add(mb);
						}
					}
				}
			}
			return l;
		}

		// To every live script (bStartedOnly: only those whose Start has run).
		internal static void Broadcast(string sName, object arg, bool bStartedOnly = false)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (IsLive(mb) && (mb.m_bStarted || !bStartedOnly))
				{
					Call(mb, sName, arg);
				}
			}
		}

		internal static void StartPending()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (!mb.m_bStarted && IsLive(mb))
				{
					mb.m_bStarted = true;
					Call(mb, "Start");
				}
			}
		}

		// ---- life cycle ----

		internal static Component AddRaw(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = go;
			go.m_lComponents.Add(c);
			return c;
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_bAwoken)
			{
				mb.m_bAwoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_bEnabled && !mb.m_bDestroyed && mb.m_go.activeInHierarchy)
			{
				Call(mb, "OnEnable");
			}
		}

		// go became active (or inactive) in the hierarchy: Awake/OnEnable (or OnDisable, and its
		// coroutines stop) on it and on its children that are active themselves.
		internal static void Activated(GameObject go, bool bOn)
		{
			foreach (Component c in go.m_lComponents.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.m_bDestroyed)
				{
					continue;
				}
				if (bOn)
				{
					Wake(mb);
				}
				else
				{
					g_lCoroutines.ForEach(co => co.m_bDone |= co.m_owner == mb);
					if (mb.m_bEnabled && mb.m_bAwoken)
					{
						Call(mb, "OnDisable");
					}
				}
			}
			foreach (Transform t in go.m_transform.m_lChildren.ToArray())
			{
				if (t.m_go.m_bActiveSelf)
				{
					Activated(t.m_go, bOn);
				}
			}
		}

		internal static void QueueDestroy(Object o, float fDelay)
		{
			if (o)
			{
				g_lDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + fDelay));
			}
		}

		internal static void FlushDestroys()
		{
			List<KeyValuePair<Object, float>> l = g_lDestroy;
			g_lDestroy = new List<KeyValuePair<Object, float>>();
			foreach (KeyValuePair<Object, float> p in l)
			{
				if (p.Value <= Time.time)
				{
					DestroyNow(p.Key);
				}
				else
				{
					g_lDestroy.Add(p);
				}
			}
		}

		// OnDisable, then OnDestroy, then gone (a game object with its children).
		internal static void DestroyNow(Object o)
		{
			if (!o)
			{
				return;
			}
			// A Transform passed here is dropped without a word and stays in place, unlike Unity,
			// which logs an error that the transform component can't be destroyed.
			if (o is GameObject go)
			{
				if (go.activeInHierarchy && !go.m_bTemplate)
				{
					Activated(go, false);
				}
				go.m_transform.SetParentRaw(null);
				Kill(go);
				g_lObjects.RemoveAll(x => x.m_bDestroyed);
			}
			else if (o is Component c && !(o is Transform))
			{
				if (c is MonoBehaviour mb)
				{
					g_lCoroutines.ForEach(co => co.m_bDone |= co.m_owner == mb);
					if (mb.m_bAwoken && IsLive(mb))
					{
						Call(mb, "OnDisable");
					}
					if (mb.m_bAwoken)
					{
						Call(mb, "OnDestroy");
					}
				}
				c.m_go.m_lComponents.Remove(c);
				c.m_bDestroyed = true;
			}
			else if (!(o is Component))
			{
				o.m_bDestroyed = true;
			}
		}

		private static void Kill(GameObject go)
		{
			foreach (Component c in go.m_lComponents.ToArray())
			{
				if (c is MonoBehaviour mb && mb.m_bAwoken && !c.m_bDestroyed)
				{
					Call(mb, "OnDestroy");
				}
				c.m_bDestroyed = true;
			}
			go.m_bDestroyed = true;
			foreach (Transform t in go.m_transform.m_lChildren.ToArray())
			{
				Kill(t.m_go);
			}
		}

		// ---- finding ----

		internal static Object[] FindAll(Type type, bool bInactiveToo)
		{
			List<Object> l = new List<Object>();
			foreach (GameObject go in g_lObjects)
			{
				if (go.m_bDestroyed || go.m_bTemplate || !(bInactiveToo || go.activeInHierarchy))
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					l.Add(go);
				}
				foreach (Component c in go.m_lComponents)
				{
					if (type.IsInstanceOfType(c) && !c.m_bDestroyed)
					{
						l.Add(c);
					}
				}
			}
			if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			{
				foreach (Object o in Resources.g_dRegistered.Values)
				{
					if (type.IsInstanceOfType(o) && o && !(o is GameObject))
					{
						l.Add(o);
					}
				}
				foreach (Object o in Resources.g_dPlaceholders.Values)
				{
					if (type.IsInstanceOfType(o) && o)
					{
						l.Add(o);
					}
				}
			}
			Array a = Array.CreateInstance(type, l.Count);
			for (int i = 0; i < l.Count; ++i)
			{
				a.SetValue(l[i], i);
			}
			return (Object[])a;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			// The first step runs even when the owner's game object is inactive, unlike Unity,
			// which logs an error and does not start the coroutine; RunCoroutines then ends it on
			// its next pass.
			Coroutine co = new Coroutine { m_owner = mb, m_routine = routine };
			g_lCoroutines.Add(co);
			Step(co);
			return co;
		}

		private static void Step(Coroutine co)
		{
			bool bMore;
			try
			{
				bMore = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				bMore = false;
			}
			if (!bMore)
			{
				co.m_bDone = true;
				return;
			}
			object oWait = co.m_routine.Current;
			co.m_nYieldFrame = Time.frameCount;
			if (oWait is WaitForSeconds w)
			{
				co.m_fUntil = Time.time + w.m_fSeconds;
			}
			else if (oWait is IEnumerator routine)
			{
				oWait = StartCoroutine(co.m_owner, routine);
			}
			co.m_oWait = oWait;
		}

		// Never in the frame of the yield; then as the yielded object says (null or anything else: next frame).
		private static bool Ready(Coroutine co)
		{
			if (Time.frameCount <= co.m_nYieldFrame)
			{
				return false;
			}
			// WaitForEndOfFrame and WaitForFixedUpdate fall to the default case and resume on a
			// later frame here, whereas Unity resumes the first at the end of the same frame and
			// the second after a fixed physics step.
			switch (co.m_oWait)
			{
				case WaitForSeconds _: return Time.time >= co.m_fUntil;
				case WWW w: return w.isDone;
				case AsyncOperation op: return op.isDone;
				case Coroutine c: return c.m_bDone;
				default: return true;
			}
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine co in g_lCoroutines.ToArray())
			{
				if (!co.m_bDone && (co.m_owner.m_bDestroyed || !co.m_owner.m_go.activeInHierarchy))
				{
					co.m_bDone = true;
				}
				else if (!co.m_bDone && Ready(co))
				{
					Step(co);
				}
			}
			g_lCoroutines.RemoveAll(co => co.m_bDone);
		}

		// ---- serialized fields ----

		private static bool IsEngine(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		// A plain class the engine's serializer makes and copies: [Serializable] (not the runtime's
		// own types), or one of the engine's (GUIStyle...).
		private static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (IsEngine(t) || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")));
		}

		private static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		// Fields the serializer keeps: public ones (all, in the engine's own types), not
		// [NonSerialized], readonly or const, of a type it handles.
		private static IEnumerable<FieldInfo> Fields(Type type, Type tStop)
		{
			for (Type t = type; t != null && t != tStop && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type tf = f.FieldType;
#pragma warning disable SYSLIB0050 // [NonSerialized] is the engine serializer's own rule
					// Private fields marked [SerializeField] fail the IsPublic test and are
					// skipped, unlike Unity, whose serializer keeps them; so Clone leaves them as
					// the copy's field initializers set them and InitFields does not fill them in.
					if ((f.IsPublic || IsEngine(t)) && !f.IsNotSerialized && !f.IsInitOnly
#pragma warning restore SYSLIB0050
						&& (tf.IsValueType || tf == typeof(string) || typeof(Object).IsAssignableFrom(tf) || tf.IsArray || IsList(tf) || IsSerializableClass(tf)))
					{
						yield return f;
					}
				}
			}
		}

		private static object New(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		// As the serializer leaves a new script's fields: strings "", arrays empty, lists and
		// serializable class instances made; engine object references stay null.
		internal static void InitFields(object obj, Type tStop, int nDepth)
		{
			if (nDepth > k_nMaxDepth)
			{
				return;
			}
			foreach (FieldInfo f in Fields(obj.GetType(), tStop))
			{
				Type t = f.FieldType;
				if (IsEngine(f.DeclaringType) || t.IsValueType)
				{
					continue;
				}
				object v = f.GetValue(obj);
				if (v == null)
				{
					v = t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : IsList(t) || IsSerializableClass(t) ? New(t) : null;
					if (v == null)
					{
						continue;
					}
					f.SetValue(obj, v);
				}
				if (IsSerializableClass(t))
				{
					InitFields(v, null, nDepth + 1);
				}
			}
		}

		// ---- copies ----

		// Instantiate: the game object (or the component's one) with its children and components;
		// fields are copied deeply and references into the copied hierarchy point at the copies.
		internal static Object Clone(Object original, Vector3 vPosition, Quaternion qRotation)
		{
			GameObject goSrc = original as GameObject ?? (original as Component)?.m_go;
			if (!goSrc)
			{
				return original ? original.CloneAsset() : null;
			}
			Dictionary<Object, Object> dMap = new Dictionary<Object, Object>();
			GameObject goNew = CloneTree(goSrc, null, dMap);
			foreach (KeyValuePair<Object, Object> p in dMap)
			{
				if (p.Key is Component c && !(c is Transform))
				{
					foreach (FieldInfo f in Fields(c.GetType(), typeof(Component)))
					{
						f.SetValue(p.Value, Copy(f.GetValue(c), dMap, 0));
					}
				}
			}
			goNew.name = goSrc.name + "(Clone)";
			goNew.m_transform.localPosition = vPosition;
			goNew.m_transform.localRotation = qRotation;
			goNew.SetActive(goSrc.m_bTemplate || goSrc.m_bActiveSelf);
			return original is GameObject ? goNew : dMap[original];
		}

		// Built inactive, so nothing wakes until the whole copy is made.
		private static GameObject CloneTree(GameObject goSrc, Transform parent, Dictionary<Object, Object> dMap)
		{
			GameObject go = new GameObject(goSrc.name);
			go.m_bActiveSelf = parent != null && goSrc.m_bActiveSelf;
			go.tag = goSrc.tag;
			go.layer = goSrc.layer;
			Transform t = go.m_transform;
			Transform tSrc = goSrc.m_transform;
			t.SetParentRaw(parent);
			t.localPosition = tSrc.localPosition;
			t.localRotation = tSrc.localRotation;
			t.localScale = tSrc.localScale;
			dMap[goSrc] = go;
			dMap[tSrc] = t;
			foreach (Component c in goSrc.m_lComponents)
			{
				if (!(c is Transform) && !c.m_bDestroyed)
				{
					dMap[c] = AddRaw(go, c.GetType());
				}
			}
			foreach (Transform tChild in tSrc.m_lChildren)
			{
				CloneTree(tChild.m_go, t, dMap);
			}
			return go;
		}

		private static object Copy(object v, Dictionary<Object, Object> dMap, int nDepth)
		{
			// Values nested past k_nMaxDepth levels come back null in this stub, a lower limit
			// than the depth of 10 at which Unity's serializer stops.
			if (v == null || nDepth > k_nMaxDepth)
			{
				return null;
			}
			if (v is Object o)
			{
				return dMap.TryGetValue(o, out Object oCopy) ? oCopy : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string)
			{
				return v;
			}
			if (v is Array a)
			{
				Array aCopy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; ++i)
				{
					aCopy.SetValue(Copy(a.GetValue(i), dMap, nDepth + 1), i);
				}
				return aCopy;
			}
			if (IsList(t))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					l.Add(Copy(e, dMap, nDepth + 1));
				}
				return l;
			}
			if (!IsSerializableClass(t))
			{
				return v;
			}
			object n = New(t);
			foreach (FieldInfo f in Fields(t, null))
			{
				f.SetValue(n, Copy(f.GetValue(v), dMap, nDepth + 1));
			}
			return n;
		}
	}
}
