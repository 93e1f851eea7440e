// Stand-in for the Unity engine (Rigidbody, Collider family, Collision, RaycastHit, Physics). Physics is not
// simulated: nothing moves by itself, Raycast hits nothing, trigger and collision messages come only from
// EngineHost.Send. Forces change the velocity at once, as one physics step would.
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public RigidbodyConstraints constraints { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(transform.rotation * force, mode);
		/// <summary>
		/// Does nothing, since this stub has no sleeping bodies.
		/// </summary>
		public void WakeUp() { }
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>World-space box around the collider (rotation ignored).</summary>
		public Bounds bounds => new Bounds(transform.localToWorldMatrix.MultiplyPoint(LocalCenter), Vector3.Scale(LocalSize, Abs(transform.lossyScale)));
		internal abstract Vector3 LocalCenter { get; }
		internal abstract Vector3 LocalSize { get; }
		static Vector3 Abs(Vector3 v) => new Vector3(System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z));
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}
	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => Vector3.one * (radius * 2f);
	}
	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		internal override Vector3 LocalCenter => center;
		/// <summary>
		/// The height always runs along local Y, while Unity's CapsuleCollider has a direction
		/// setting that can point it along X or Z.
		/// </summary>
		internal override Vector3 LocalSize => new Vector3(radius * 2f, System.Math.Max(height, radius * 2f), radius * 2f);
	}

	public sealed class Collision
	{
		/// <summary>For the host and tests: a collision with the given object.</summary>
		public Collision(GameObject gameObject) { this.gameObject = gameObject; }
		public GameObject gameObject { get; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
		/// <summary>
		/// Ignored, since nothing collides here, while Unity stops contacts between the two
		/// colliders.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
	}
}
