using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What every test shares: a clean start of the engine, SDK and billing stand-ins, and reading what is shown.</summary>
internal static class TestGame
{
	/// <summary>Resets the stand-ins (EngineHost.Reset sends no OnDestroy, so SDK and billing subscribers are cleared
	/// here) and returns a new prefs file in a temp folder.</summary>
	public static string Fresh()
	{
		EngineHost.Reset();
		EngineHost.LogEnabled = false;
		TabTale.Plugins.PSDK.PsdkStandIn.Reset();
		Unibill.Unibiller.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return Path.Combine(dir, "prefs.txt");
	}

	public static T Get<T>() where T : MainComponent => App.m_Instance.Get<T>();

	public static bool Active(string path)
	{
		GameObject go = EngineHost.FindNoCreate(path);
		return go != null && go.activeInHierarchy;
	}

	public static string Text(string path) => EngineHost.FindNoCreate(path).GetComponent<Text>().text;
}
