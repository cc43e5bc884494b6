// Stand-in for the game engine (UnityEngine): rotations as unit quaternions (left-handed, Y up). Plain, not the engine's code.
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion AngleAxis(float fAngle, Vector3 vAxis)
		{
			vAxis = vAxis.normalized;
			if (vAxis.sqrMagnitude == 0f)
			{
				return identity;
			}
			float fHalf = fAngle * Mathf.Deg2Rad * 0.5f;
			float fSin = Mathf.Sin(fHalf);
			return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, Mathf.Cos(fHalf));
		}

		// Rotates about Z, then X, then Y (world axes), in degrees.
		public static Quaternion Euler(float fX, float fY, float fZ)
		{
			return AngleAxis(fY, Vector3.up) * AngleAxis(fX, Vector3.right) * AngleAxis(fZ, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 v)
		{
			return Euler(v.x, v.y, v.z);
		}

		// Each angle in 0..360, such that Euler(eulerAngles) gives this rotation.
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalize(this);
				float fM12 = 2f * (q.y * q.z - q.w * q.x);
				float fX = Mathf.Asin(Mathf.Clamp(-fM12, -1f, 1f));
				float fY, fZ;
				if (Mathf.Abs(fM12) < 0.99999f)
				{
					fY = Mathf.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));
					fZ = Mathf.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z));
				}
				else
				{
					fY = Mathf.Atan2(-2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z));
					fZ = 0f;
				}
				return new Vector3(Wrap360(fX * Mathf.Rad2Deg), Wrap360(fY * Mathf.Rad2Deg), Wrap360(fZ * Mathf.Rad2Deg));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float Wrap360(float f)
		{
			f = f % 360f;
			if (f < 0f)
			{
				f += 360f;
			}
			return f >= 360f ? 0f : f + 0f;
		}

		private static Quaternion Normalize(Quaternion q)
		{
			float fMag = Mathf.Sqrt(Dot(q, q));
			if (fMag < 1e-6f)
			{
				return identity;
			}
			return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
		}

		public static Quaternion LookRotation(Vector3 vForward)
		{
			return LookRotation(vForward, Vector3.up);
		}

		// Z axis along vForward, Y axis as near vUp as possible.
		public static Quaternion LookRotation(Vector3 vForward, Vector3 vUp)
		{
			Vector3 vZ = vForward.normalized;
			// A zero forward gives identity silently in this stub, whereas the engine also logs
			// that the look rotation viewing vector is zero.
			if (vZ.sqrMagnitude == 0f)
			{
				return identity;
			}
			Vector3 vX = Vector3.Cross(vUp, vZ).normalized;
			if (vX.sqrMagnitude == 0f)
			{
				// Forward parallel to up: the shortest turn from +Z.
				return FromToRotation(Vector3.forward, vZ);
			}
			return FromAxes(vX, Vector3.Cross(vZ, vX), vZ);
		}

		/// <summary>
		/// Private in this stub, so callers cannot reach it, while the engine's
		/// Quaternion.FromToRotation is public.
		/// </summary>
		private static Quaternion FromToRotation(Vector3 vFrom, Vector3 vTo)
		{
			Vector3 vAxis = Vector3.Cross(vFrom, vTo);
			if (vAxis.sqrMagnitude < 1e-12f)
			{
				vAxis = Vector3.Dot(vFrom, vTo) > 0f ? Vector3.up : (Mathf.Abs(vFrom.x) < 0.9f ? Vector3.Cross(vFrom, Vector3.right) : Vector3.Cross(vFrom, Vector3.up));
			}
			return AngleAxis(Vector3.Angle(vFrom, vTo), vAxis);
		}

		// Quaternion of the rotation matrix whose columns are the given unit axes.
		internal static Quaternion FromAxes(Vector3 vX, Vector3 vY, Vector3 vZ)
		{
			float fTrace = vX.x + vY.y + vZ.z;
			Quaternion q;
			if (fTrace > 0f)
			{
				float fS = Mathf.Sqrt(fTrace + 1f) * 2f;
				q = new Quaternion((vY.z - vZ.y) / fS, (vZ.x - vX.z) / fS, (vX.y - vY.x) / fS, 0.25f * fS);
			}
			else if (vX.x > vY.y && vX.x > vZ.z)
			{
				float fS = Mathf.Sqrt(1f + vX.x - vY.y - vZ.z) * 2f;
				q = new Quaternion(0.25f * fS, (vY.x + vX.y) / fS, (vZ.x + vX.z) / fS, (vY.z - vZ.y) / fS);
			}
			else if (vY.y > vZ.z)
			{
				float fS = Mathf.Sqrt(1f + vY.y - vX.x - vZ.z) * 2f;
				q = new Quaternion((vY.x + vX.y) / fS, 0.25f * fS, (vZ.y + vY.z) / fS, (vZ.x - vX.z) / fS);
			}
			else
			{
				float fS = Mathf.Sqrt(1f + vZ.z - vX.x - vY.y) * 2f;
				q = new Quaternion((vZ.x + vX.z) / fS, (vZ.y + vY.z) / fS, 0.25f * fS, (vX.y - vY.x) / fS);
			}
			return Normalize(q);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		// Spherical interpolation along the shorter arc; fT clamped to 0..1.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float fT)
		{
			fT = Mathf.Clamp01(fT);
			float fDot = Dot(a, b);
			if (fDot < 0f)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				fDot = -fDot;
			}
			float fA = 1f - fT;
			float fB = fT;
			if (fDot < 0.9995f)
			{
				float fTheta = Mathf.Acos(fDot);
				float fSin = Mathf.Sin(fTheta);
				fA = Mathf.Sin((1f - fT) * fTheta) / fSin;
				fB = Mathf.Sin(fT * fTheta) / fSin;
			}
			return Normalize(new Quaternion(a.x * fA + b.x * fB, a.y * fA + b.y * fB, a.z * fA + b.z * fB, a.w * fA + b.w * fB));
		}

		// Angle in degrees (0..180) between two rotations.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float fDot = Mathf.Min(Mathf.Abs(Dot(a, b)), 1f);
			return fDot > 1f - 1e-6f ? 0f : Mathf.Acos(fDot) * 2f * Mathf.Rad2Deg;
		}

		// a * b rotates by b first, then by a.
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 vQ = new Vector3(q.x, q.y, q.z);
			Vector3 vT = 2f * Vector3.Cross(vQ, v);
			return v + q.w * vT + Vector3.Cross(vQ, vT);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 1f - 1e-6f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object o) { return o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}
