// Stand-in for the local-notification plug-in's NotificationCreator: the plug-in's object, a
// component on its own GameObject kept across scene loads, created on first access.
using UnityEngine;

public class NotificationCreator : MonoBehaviour
{
	private static NotificationCreator s_Instance;

	public static NotificationCreator instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("NotificationCreator");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<NotificationCreator>();
			}
			return s_Instance;
		}
	}
}
