// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): parent and children in order, local and
// world position/rotation/scale, Find/FindChild by '/' path (inactive children included). Implicit scene: a path
// segment that is not found is created, active, on that lookup.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition, m_LocalScale = Vector3.one;
		Quaternion m_LocalRotation = Quaternion.identity;

		protected Transform() { }

		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public int childCount => m_Children.Count;
		public Transform GetChild(int index) => m_Children[index];
		public IEnumerator GetEnumerator() { for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i]; }

		public Transform Find(string n) => Engine.FindChildPath(this, n, true);
		public Transform FindChild(string n) => Find(n);

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent) if (t == this) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			GameObject go = m_GameObject;
			bool was = go.activeInHierarchy;
			if (m_Parent != null) { go.m_Scene = Engine.SceneOf(go); m_Parent.m_Children.Remove(this); }
			else Engine.s_Roots.Remove(go);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this); else Engine.s_Roots.Add(go);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			if (was != go.activeInHierarchy) Engine.ActiveChanged(go, was);
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public void SetAsLastSibling()
		{
			var list = m_Parent != null ? m_Parent.m_Children : null;
			if (list != null) { list.Remove(this); list.Add(this); }
			else { Engine.s_Roots.Remove(m_GameObject); Engine.s_Roots.Add(m_GameObject); }
		}

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.Normalized(); }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint(value);
		}
		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : (m_Parent.rotation * m_LocalRotation).Normalized();
			set => m_LocalRotation = (m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value).Normalized();
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Internal in this stub, while Unity's Transform exposes lossyScale publicly.
		/// </summary>
		internal Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		/// <summary>
		/// Internal in this stub, while Unity's Transform exposes localToWorldMatrix publicly.
		/// </summary>
		internal Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? m : Matrix4x4.Mul(m_Parent.localToWorldMatrix, m);
			}
		}
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				var m = Matrix4x4.InverseTRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? m : Matrix4x4.Mul(m, m_Parent.worldToLocalMatrix);
			}
		}
		public void LookAt(Transform target)
		{
			Vector3 d = target.position - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, Vector3.up);
		}
	}

	/// <summary>Every object carries a RectTransform here, anchors and pivot centred in the parent, so
	/// anchoredPosition3D is the local position and rect is centred on it.</summary>
	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// Every RectTransform here starts at 100 by 100, and the rect and the world corners below
		/// follow from this size alone, with no anchors or pivot.
		/// </summary>
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			var m = localToWorldMatrix;
			fourCornersArray[0] = m.MultiplyPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = m.MultiplyPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = m.MultiplyPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = m.MultiplyPoint(new Vector3(r.xMax, r.yMin, 0f));
		}
	}
}
