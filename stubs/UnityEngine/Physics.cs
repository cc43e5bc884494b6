// Stand-in for the game engine (UnityEngine): the physics step, contacts and ray casts over collider bounds. Plain, not the engine's code.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		// Colliders closer than this are in contact, as with the engine's default contact offset.
		private const float k_fContactOffset = 0.01f;

		// A pair of colliders, the same in either order.
		private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
		{
			public bool Equals((Collider, Collider) a, (Collider, Collider) b)
			{
				return (ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2)) || (ReferenceEquals(a.Item1, b.Item2) && ReferenceEquals(a.Item2, b.Item1));
			}

			public int GetHashCode((Collider, Collider) p)
			{
				return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
			}
		}

		private static readonly PairComparer g_pairComparer = new PairComparer();
		private static readonly HashSet<(Collider, Collider)> g_ignored = new HashSet<(Collider, Collider)>(g_pairComparer);
		// The pairs in contact after the last step; true for a trigger contact.
		private static Dictionary<(Collider, Collider), bool> g_contacts = new Dictionary<(Collider, Collider), bool>(g_pairComparer);

		public static void IgnoreCollision(Collider a, Collider b, bool bIgnore)
		{
			if (bIgnore)
			{
				g_ignored.Add((a, b));
			}
			else
			{
				g_ignored.Remove((a, b));
			}
		}

		// Nearest enabled, non-trigger collider on a layer in nLayerMask whose bounds the ray enters
		// within fDistance; a ray that starts inside a collider does not hit it.
		public static bool Raycast(Vector3 vOrigin, Vector3 vDirection, out RaycastHit hit, float fDistance, int nLayerMask)
		{
			hit = new RaycastHit();
			Vector3 vDir = vDirection.normalized;
			bool bHit = false;
			foreach (Collider c in Engine.Live<Collider>())
			{
				if (!c.enabled || c.isTrigger || ((1 << c.gameObject.layer) & nLayerMask) == 0)
				{
					continue;
				}
				Bounds b = c.bounds;
				float fEnter = float.NegativeInfinity, fExit = float.PositiveInfinity;
				for (int k = 0; k < 3; ++k)
				{
					float fO = Axis(vOrigin, k), fD = Axis(vDir, k), fMin = Axis(b.min, k), fMax = Axis(b.max, k);
					if (fD == 0f)
					{
						if (fO < fMin || fO > fMax)
						{
							fEnter = float.PositiveInfinity;
						}
						continue;
					}
					float t1 = (fMin - fO) / fD, t2 = (fMax - fO) / fD;
					fEnter = Mathf.Max(fEnter, Mathf.Min(t1, t2));
					fExit = Mathf.Min(fExit, Mathf.Max(t1, t2));
				}
				if (fEnter >= 0f && fEnter <= fExit && fEnter <= fDistance && (!bHit || fEnter < hit.distance))
				{
					hit = new RaycastHit { point = vOrigin + vDir * fEnter, distance = fEnter, collider = c };
					bHit = true;
				}
			}
			return bHit;
		}

		// One fixed step (the core calls it after FixedUpdate): integrate the bodies, find the overlapping
		// collider pairs and push solid ones apart, hold jointed bodies (or break their joints), then send
		// the contact messages.
		internal static void Simulate(float fDeltaTime)
		{
			foreach (Rigidbody rb in Engine.Live<Rigidbody>())
			{
				rb.Step(fDeltaTime);
			}
			g_ignored.RemoveWhere(p => !p.Item1 || !p.Item2);

			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Bounds> bounds = new List<Bounds>();
			foreach (Collider c in Engine.Live<Collider>())
			{
				Rigidbody rb = c.attachedRigidbody;
				if (c.enabled && (rb == null || rb.detectCollisions))
				{
					colliders.Add(c);
					bodies.Add(rb);
					bounds.Add(c.bounds);
				}
			}

			// As in the engine: no contact without a rigidbody on one side (a non-kinematic one for
			// solid contacts), none between colliders of one body or between bodies a joint connects.
			Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>(g_pairComparer);
			List<(GameObject, string, object)> messages = new List<(GameObject, string, object)>();
			for (int i = 0; i < colliders.Count; ++i)
			{
				for (int j = i + 1; j < colliders.Count; ++j)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == rb || !Touching(bounds[i], bounds[j]) || g_ignored.Contains((a, b)) || Jointed(ra, rb) || Jointed(rb, ra))
					{
						continue;
					}
					bool bTrigger = a.isTrigger || b.isTrigger;
					if (!bTrigger && !Dynamic(ra) && !Dynamic(rb))
					{
						continue;
					}
					string sPhase = g_contacts.TryGetValue((a, b), out bool bWasTrigger) && bWasTrigger == bTrigger ? "Stay" : "Enter";
					contacts[(a, b)] = bTrigger;
					if (bTrigger)
					{
						Trigger(messages, "OnTrigger" + sPhase, a, ra, b, rb);
					}
					else
					{
						Collide(messages, "OnCollision" + sPhase, a, ra, bounds[i], b, rb, bounds[j]);
					}
				}
			}

			// Exit only when both colliders are still there; a collider disabled, deactivated or
			// destroyed while in contact sends nothing.
			HashSet<Collider> current = new HashSet<Collider>(colliders, ReferenceEqualityComparer.Instance);
			foreach (KeyValuePair<(Collider, Collider), bool> pair in g_contacts)
			{
				(Collider a, Collider b) = pair.Key;
				if (contacts.ContainsKey(pair.Key) || !current.Contains(a) || !current.Contains(b))
				{
					continue;
				}
				if (pair.Value)
				{
					Trigger(messages, "OnTriggerExit", a, a.attachedRigidbody, b, b.attachedRigidbody);
				}
				else
				{
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					messages.Add((Owner(a, ra), "OnCollisionExit", MakeCollision(b, rb, Velocity(rb) - Velocity(ra), new ContactPoint[0])));
					messages.Add((Owner(b, rb), "OnCollisionExit", MakeCollision(a, ra, Velocity(ra) - Velocity(rb), new ContactPoint[0])));
				}
			}
			g_contacts = contacts;
			foreach (Joint joint in Engine.Live<Joint>())
			{
				joint.Hold(fDeltaTime);
			}

			foreach ((GameObject go, string sName, object arg) in messages)
			{
				if (go)
				{
					go.SendMessage(sName, arg, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		private static float Axis(Vector3 v, int k)
		{
			return k == 0 ? v.x : (k == 1 ? v.y : v.z);
		}

		private static bool Touching(Bounds a, Bounds b)
		{
			Vector3 vOverlap = Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
			return vOverlap.x >= -k_fContactOffset && vOverlap.y >= -k_fContactOffset && vOverlap.z >= -k_fContactOffset;
		}

		private static bool Dynamic(Rigidbody rb)
		{
			return rb != null && !rb.isKinematic;
		}

		private static bool Jointed(Rigidbody rb, Rigidbody rbOther)
		{
			Joint joint = rb != null ? rb.GetComponent<Joint>() : null;
			return joint != null && rbOther != null && joint.connectedBody == rbOther;
		}

		private static Vector3 Velocity(Rigidbody rb)
		{
			return rb != null ? rb.velocity : Vector3.zero;
		}

		// Collision messages go to the rigidbody's object when there is one.
		private static GameObject Owner(Collider c, Rigidbody rb)
		{
			return rb != null ? rb.gameObject : c.gameObject;
		}

		private static Collision MakeCollision(Collider other, Rigidbody rbOther, Vector3 vRelativeVelocity, ContactPoint[] contacts)
		{
			return new Collision { collider = other, gameObject = Owner(other, rbOther), relativeVelocity = vRelativeVelocity, contacts = contacts };
		}

		// Trigger messages go to each collider's object, and to its rigidbody's object as well.
		private static void Trigger(List<(GameObject, string, object)> messages, string sName, Collider a, Rigidbody ra, Collider b, Rigidbody rb)
		{
			messages.Add((a.gameObject, sName, b));
			if (ra != null && ra.gameObject != a.gameObject)
			{
				messages.Add((ra.gameObject, sName, b));
			}
			messages.Add((b.gameObject, sName, a));
			if (rb != null && rb.gameObject != b.gameObject)
			{
				messages.Add((rb.gameObject, sName, a));
			}
		}

		// The contact normal lies along the axis of least overlap. Solid pairs are pushed apart along
		// it (shared by inverse mass) and lose their approaching speed along it; nothing bounces.
		private static void Collide(List<(GameObject, string, object)> messages, string sName, Collider a, Rigidbody ra, Bounds ba, Collider b, Rigidbody rb, Bounds bb)
		{
			Vector3 vMin = Vector3.Max(ba.min, bb.min), vMax = Vector3.Min(ba.max, bb.max), vOverlap = vMax - vMin;
			int k = vOverlap.x <= vOverlap.y && vOverlap.x <= vOverlap.z ? 0 : (vOverlap.y <= vOverlap.z ? 1 : 2);
			Vector3 vNormal = k == 0 ? Vector3.right : (k == 1 ? Vector3.up : Vector3.forward);
			if (Axis(ba.center, k) < Axis(bb.center, k))
			{
				vNormal = -vNormal;
			}
			Vector3 vPoint = (vMin + vMax) * 0.5f, va = Velocity(ra), vb = Velocity(rb);
			messages.Add((Owner(a, ra), sName, MakeCollision(b, rb, vb - va, new ContactPoint[] { new ContactPoint { point = vPoint, normal = vNormal } })));
			messages.Add((Owner(b, rb), sName, MakeCollision(a, ra, va - vb, new ContactPoint[] { new ContactPoint { point = vPoint, normal = -vNormal } })));

			float fInvA = Dynamic(ra) ? 1f / ra.mass : 0f, fInvB = Dynamic(rb) ? 1f / rb.mass : 0f;
			float fDepth = Mathf.Max(0f, Axis(vOverlap, k)), fApproach = Mathf.Min(0f, Vector3.Dot(va - vb, vNormal)) / (fInvA + fInvB);
			if (fInvA > 0f)
			{
				ra.Nudge(vNormal * fDepth * fInvA / (fInvA + fInvB), -vNormal * fApproach * fInvA);
			}
			if (fInvB > 0f)
			{
				rb.Nudge(-vNormal * fDepth * fInvB / (fInvA + fInvB), vNormal * fApproach * fInvB);
			}
		}
	}
}
