/*
 * A path of points that other drawings snap to or build meshes along. In the editor, each Process
 * run orients the points through LookForward and draws debug rays at both ends.
 */
using UnityEngine;
public class PathDrawing : BaseDrawing {

	protected override void Process ()
	{
		base.Process ();
		if(!Application.isPlaying) {
			LookForward();
			DrawPerpendicularLines();
		}
	}

	/// <summary>
	/// Sums the straight segment lengths in 3D. For points (0,0,0), (3,0,4) and (3,0,10) the result
	/// is 5 + 6 = 11, and fewer than two points give 0.
	/// </summary>
	public float GetLength(){
		float length = 0.0f;
		for (int i = 1; i < m_Points.Count; i++) {
			length += Vector3.Distance(m_Points[i - 1].position, m_Points[i].position);
		}
		return length;
	}

	private void DrawPerpendicularLines(){
		if(m_Points.Count > 1){
			// Crossing with up gives the horizontal perpendicular of the first segment; for
			// example, direction (1,0,0) gives (0,0,1). The red rays reach 30 units to each side.
			Vector3 v = Vector3.Cross(m_Points[1].position - m_Points[0].position, Vector3.up).normalized;
			Debug.DrawRay(m_Points[0].position, v * 30.0f, Color.red);
			Debug.DrawRay(m_Points[0].position, v * -30.0f, Color.red);
			v = Vector3.Cross(m_Points[m_Points.Count - 1].position - m_Points[m_Points.Count - 2].position, Vector3.up).normalized;
			Debug.DrawRay(m_Points[m_Points.Count - 1].position, v * 30.0f, Color.red);
			Debug.DrawRay(m_Points[m_Points.Count - 1].position, v * -30.0f, Color.red);
			// Green rays start 4 units to each side of an end point and run 8 units along its
			// forward axis, or backward along it at the last point.
			Vector3 p = m_Points[0].position + (m_Points[0].right) * 4.0f;
			Debug.DrawRay(p, m_Points[0].forward * 8.0f, Color.green);
			p = m_Points[0].position + (m_Points[0].right) * -4.0f;
			Debug.DrawRay(p, m_Points[0].forward * 8.0f, Color.green);
			p = m_Points[m_Points.Count - 1].position + (m_Points[m_Points.Count - 1].right) * 4.0f;
			Debug.DrawRay(p, m_Points[m_Points.Count - 1].forward * -8.0f, Color.green);
			p = m_Points[m_Points.Count - 1].position + (m_Points[m_Points.Count - 1].right) * -4.0f;
			Debug.DrawRay(p, m_Points[m_Points.Count - 1].forward * -8.0f, Color.green);
		}

	}
}
