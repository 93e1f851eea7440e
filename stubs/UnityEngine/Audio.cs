// Stand-in for the Unity engine (AudioSource, AudioListener). Nothing is heard; a source counts as playing from
// Play() until its clip's length has passed in unscaled time (or until Stop(), when it loops); PlayClipAtPoint
// notes its clip in EngineHost.PlayedClips while a test has set that list.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_Start;
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool isPlaying => m_Playing && clip && (loop || Time.unscaledTime - m_Start < clip.length / System.Math.Max(System.Math.Abs(pitch), 1e-3f));
		public void Play() { m_Playing = clip; m_Start = Time.unscaledTime; }
		public void Stop() => m_Playing = false;
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => EngineHost.PlayedClips?.Add(clip);
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => EngineHost.PlayedClips?.Add(clip);
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
