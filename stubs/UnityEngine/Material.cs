// Stand-in for the game engine (UnityEngine): materials and shaders, state only (nothing is drawn). Plain, not the engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		// Any name gives a shader of that name.
		public static Shader Find(string sName)
		{
			Shader shader = new Shader();
			shader.name = sName;
			return shader;
		}
	}

	public class Material : Object
	{
		private Dictionary<string, float> m_dictFloats = new Dictionary<string, float>();
		private Dictionary<string, Vector4> m_dictVectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Vector2> m_dictTextureScales = new Dictionary<string, Vector2>();
		// The renderer this material is the per-renderer copy of (see Renderer.material).
		internal Renderer m_owner;

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTexture = source.mainTexture;
			m_dictFloats = new Dictionary<string, float>(source.m_dictFloats);
			m_dictVectors = new Dictionary<string, Vector4>(source.m_dictVectors);
			m_dictTextureScales = new Dictionary<string, Vector2>(source.m_dictTextureScales);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }

		public void SetFloat(string sProperty, float f) { m_dictFloats[sProperty] = f; }
		public float GetFloat(string sProperty) { return m_dictFloats.TryGetValue(sProperty, out float f) ? f : 0f; }
		public void SetVector(string sProperty, Vector4 v) { m_dictVectors[sProperty] = v; }
		public void SetTextureScale(string sProperty, Vector2 v) { m_dictTextureScales[sProperty] = v; }
	}
}
