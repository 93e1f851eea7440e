// Stand-in for the Unity engine (Camera, Light, renderers, meshes, text mesh, particles, animation, render
// settings). Nothing is drawn or animated: what the game only sets is a plain property or a no-op; what it reads
// back (Renderer.isVisible, Animator parameters, Camera.main) is kept.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main => Engine.s_All.OfType<Camera>().FirstOrDefault(c => !c.m_Destroyed && c.isActiveAndEnabled && c.CompareTag("MainCamera"));
		public float nearClipPlane { get; set; } = 0.3f;

		/// <summary>A perspective camera with Unity's default 60 degree vertical field of view, over the whole screen.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float halfH = p.z * (float)System.Math.Tan(System.Math.PI / 6), halfW = halfH * Screen.width / Screen.height;
			Transform t = transform;
			return t.position + t.forward * p.z + t.right * ((p.x / Screen.width * 2f - 1f) * halfW) + t.up * ((p.y / Screen.height * 2f - 1f) * halfH);
		}
	}

	public enum LightShadows { None, Hard, Soft }
	public sealed class Light : Behaviour { public LightShadows shadows { get; set; } }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Material skybox { get; set; }
	}

	public abstract class Renderer : Component
	{
		Material m_Material;
		public bool enabled { get; set; } = true;
		/// <summary>Nothing is rendered: false unless the host or a test sets it.</summary>
		public bool isVisible { get; set; }
		public Material material { get => m_Material ??= new Material(null); set => m_Material = value; }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
	}
	public sealed class MeshRenderer : Renderer { }
	public sealed class SkinnedMeshRenderer : Renderer { }
	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
	}
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;
		public void Play() { }
		public void Stop() { }
	}

	/// <summary>Keeps the parameters set on it; there are no states or transitions.</summary>
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
		public void SetBool(string name, bool value) => m_Params[name] = value;
		public void SetFloat(string name, float value) => m_Params[name] = value;
		public void SetInteger(string name, int value) => m_Params[name] = value;
		public void SetTrigger(string name) => m_Params[name] = true;
		public float GetFloat(string name) => m_Params.TryGetValue(name, out object v) && v is float f ? f : 0f;
		public int GetInteger(string name) => m_Params.TryGetValue(name, out object v) && v is int i ? i : 0;
	}

	public sealed class AnimationState { public float speed { get; set; } = 1f; }
	public sealed class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
		public AnimationState this[string name] => m_States.TryGetValue(name, out AnimationState s) ? s : m_States[name] = new AnimationState();
		public bool Play() => true;
		public bool Play(string animation) => true;
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
