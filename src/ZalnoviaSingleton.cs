using UnityEngine;

// The one instance of T, on its own GameObject kept across scene loads.
public class ZalnoviaSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T g_instance;

	public static T Get
	{
		get
		{
			if (!g_instance)
			{
				Create();
			}
			return g_instance;
		}
	}

	public static bool Exists
	{
		get
		{
			return g_instance;
		}
	}

	public static void Create()
	{
		if (!g_instance)
		{
			GameObject go = new GameObject(typeof(T).Name);
			DontDestroyOnLoad(go);
			g_instance = go.AddComponent<T>();
		}
	}

	public static void Destroy()
	{
		if (g_instance)
		{
			Destroy(g_instance.gameObject);
		}
		g_instance = null;
	}
}
