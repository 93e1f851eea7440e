// Stand-in for the Unity engine (UnityEngine.SceneManagement): loads go through EngineHost's scene loader
// (EngineHost.SceneNames, EngineHost.SceneBuilder).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(-1, sceneName, mode == LoadSceneMode.Additive, true);
		/// <summary>Destroys the roots of the loaded scene with that build index at once; false when none is loaded.</summary>
		public static bool UnloadScene(int sceneBuildIndex) => Engine.Unload(sceneBuildIndex);
	}
}
