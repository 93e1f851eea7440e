// Stand-in for the PSDK's singleton base (TabTale.Plugins.PSDK.PsdkSingleton<T>): Instance finds or
// creates the one component on its own GameObject and keeps it across scene loads. Not the real SDK.
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
	public abstract class PsdkSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_Instance;

		public static T Instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = (T)FindObjectOfType(typeof(T));
					if (s_Instance == null)
						s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return s_Instance;
			}
		}

		protected virtual void Awake()
		{
			if (s_Instance == null)
				s_Instance = this as T;
			if (s_Instance == this)
				DontDestroyOnLoad(gameObject);
			else
				Destroy(this); // a second copy (e.g. from a reloaded scene) gives way to the first
		}

		protected virtual void OnDestroy()
		{
			if (s_Instance == this)
				s_Instance = null;
		}
	}
}
