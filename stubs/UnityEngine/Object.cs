// Stand-in for the Unity engine (UnityEngine.Object and the plain asset types): names, fake null for destroyed
// objects, deferred Destroy, DontDestroyOnLoad, FindObjectsOfType and Instantiate (deep copy with reference remap).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get => m_Name; set => m_Name = value; }

		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn) return true;
			if (bn) return a.m_Destroyed;
			if (an) return b.m_Destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && m_Destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Engine.DestroyLater(obj, 0f);
		public static void Destroy(Object obj, float t) => Engine.DestroyLater(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// The allowDestroyingAssets argument is ignored here, while Unity refuses to destroy an
		/// asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.LiveObjects(type);
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < arr.Length; i++) arr[i] = found[i];
			return arr;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.LiveObjects(typeof(T)).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type type) => Engine.LiveObjects(type).FirstOrDefault();

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
			=> (T)Engine.Clone(original, Tuple.Create(position, rotation));
	}

	public class ScriptableObject : Object { }
	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
	public struct AnimatorStateInfo { }

	public class Texture : Object { }
	/// <summary>
	/// Width and height are ignored and no pixel data exists, while Unity allocates a texture of
	/// that size.
	/// </summary>
	public class Texture2D : Texture { public Texture2D(int width, int height) { } }
	public class Font : Object { }
	public class Material : Object
	{
		public Material(Material source) { if (source) { name = source.name; mainTexture = source.mainTexture; renderQueue = source.renderQueue; } }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }
		/// <summary>
		/// Does nothing, so nothing reads the value back, while Unity stores it on the material.
		/// </summary>
		public void SetFloat(string name, float value) { }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Color[] colors { get; set; }
		public void Clear() { vertices = null; uv = null; triangles = null; colors = null; }
		/// <summary>
		/// Does nothing and the mesh has no normals, while Unity computes normals from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { }
	}
	public class AudioClip : Object
	{
		/// <summary>Clip length in seconds; a stand-in clip has no samples, so the host sets it.</summary>
		public float length { get; set; }
	}
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		/// <summary>Loads a text resource from the output folder's Data directory (name matched case-insensitively,
		/// with or without a .txt suffix); null when there is none.</summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Data");
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
			{
				string rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
				if (string.Equals(rel, path, StringComparison.OrdinalIgnoreCase) || string.Equals(rel, path + ".txt", StringComparison.OrdinalIgnoreCase))
					return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) };
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }
}
