// Stand-in for the game engine (UnityEngine): 4x4 transform matrix (column vectors, M * point). Plain, not the engine's code.
namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Row-major, immutable once built; null is the zero matrix (as `new Matrix4x4()` is).
		private float[] m_af;

		private Matrix4x4(float[] af)
		{
			m_af = af;
		}

		/// <summary>
		/// Read-only in this stub, unlike the engine, whose indexer can also be set. The engine
		/// throws for a row or column outside 0..3, but here the zero matrix gives 0 for any
		/// indices. A pair that still lands inside the 16 slots, such as row 0 and column 5, reads
		/// another entry instead of throwing.
		/// </summary>
		public float this[int nRow, int nCol] { get { return m_af == null ? 0f : m_af[nRow * 4 + nCol]; } }

		public static Matrix4x4 identity { get { return new Matrix4x4(new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }); } }

		// Translation * Rotation * Scale.
		public static Matrix4x4 TRS(Vector3 vPos, Quaternion q, Vector3 vScale)
		{
			Vector3 vX = q * new Vector3(vScale.x, 0f, 0f);
			Vector3 vY = q * new Vector3(0f, vScale.y, 0f);
			Vector3 vZ = q * new Vector3(0f, 0f, vScale.z);
			return new Matrix4x4(new float[] { vX.x, vY.x, vZ.x, vPos.x, vX.y, vY.y, vZ.y, vPos.y, vX.z, vY.z, vZ.z, vPos.z, 0, 0, 0, 1 });
		}

		public Vector4 GetColumn(int nCol)
		{
			return new Vector4(this[0, nCol], this[1, nCol], this[2, nCol], this[3, nCol]);
		}

		public Vector3 MultiplyPoint3x4(Vector3 v)
		{
			return new Vector3(
				this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z + this[0, 3],
				this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z + this[1, 3],
				this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z + this[2, 3]);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
				this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
				this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			float[] af = new float[16];
			for (int nRow = 0; nRow < 4; nRow++)
			{
				for (int nCol = 0; nCol < 4; nCol++)
				{
					float f = 0f;
					for (int k = 0; k < 4; k++)
					{
						f += a[nRow, k] * b[k, nCol];
					}
					af[nRow * 4 + nCol] = f;
				}
			}
			return new Matrix4x4(af);
		}

		// Gauss-Jordan elimination; a singular matrix gives the zero matrix.
		public Matrix4x4 inverse
		{
			get
			{
				double[,] ad = new double[4, 8];
				for (int nRow = 0; nRow < 4; nRow++)
				{
					for (int nCol = 0; nCol < 4; nCol++)
					{
						ad[nRow, nCol] = this[nRow, nCol];
					}
					ad[nRow, nRow + 4] = 1.0;
				}
				for (int nCol = 0; nCol < 4; nCol++)
				{
					int nPivot = nCol;
					for (int nRow = nCol + 1; nRow < 4; nRow++)
					{
						if (System.Math.Abs(ad[nRow, nCol]) > System.Math.Abs(ad[nPivot, nCol]))
						{
							nPivot = nRow;
						}
					}
					if (System.Math.Abs(ad[nPivot, nCol]) < 1e-12)
					{
						return new Matrix4x4();
					}
					for (int k = 0; k < 8; k++)
					{
						double dSwap = ad[nCol, k];
						ad[nCol, k] = ad[nPivot, k];
						ad[nPivot, k] = dSwap;
					}
					double dPivot = ad[nCol, nCol];
					for (int k = 0; k < 8; k++)
					{
						ad[nCol, k] /= dPivot;
					}
					for (int nRow = 0; nRow < 4; nRow++)
					{
						double dFactor = ad[nRow, nCol];
						if (nRow != nCol && dFactor != 0.0)
						{
							for (int k = 0; k < 8; k++)
							{
								ad[nRow, k] -= dFactor * ad[nCol, k];
							}
						}
					}
				}
				float[] af = new float[16];
				for (int n = 0; n < 16; n++)
				{
					af[n] = (float)ad[n / 4, n % 4 + 4];
				}
				return new Matrix4x4(af);
			}
		}
	}
}
