/*
 * A variant of ObjectDrawing whose points keep their own pose instead of being pulled onto the
 * path. Init turns snapping off, and AddPoint copies position, scale and rotation from the given
 * transform. Snap only copies each point's position and full rotation to its instance.
 */
using UnityEngine;
public class ObjectDrawingOffset : ObjectDrawing {
	public override void Init ()
	{
		base.Init ();
		m_Snap = false;
	}

	public override void Snap (int firstSegment, int firstPoint)
	{
		for (int i = firstPoint; i < m_Points.Count; i++) {
			if(m_Instances[i] != null) {
				m_Instances[i].transform.position = m_Points[i].position;
				m_Instances[i].transform.eulerAngles = m_Points[i].eulerAngles;
			}
		}
	}

	public override GameObject AddPoint (Transform trans)
	{
		GameObject go = base.AddPoint (trans);
		if(trans != null) {
			go.transform.position = trans.position;
			go.transform.localScale = trans.localScale;
			go.transform.rotation = trans.rotation;
		}
		return go;
	}

	public override void DeletePoint(int i){
		if(Application.isPlaying) {
			if(m_Instances[i] != null && m_Instances[i].activeInHierarchy && m_Points[i].childCount == 1) {
				m_Instances[i].transform.Recycle();
				// The scale is reset after recycling, so a recycled instance goes back at unit
				// local scale.
				m_Instances[i].transform.localScale = Vector3.one;
			}
		}else {
			if(m_Instances[i] != null) {
				DestroyImmediate(m_Instances[i].gameObject);
			}
		}
		m_Instances.RemoveAt(i);
		if(Application.isPlaying) {
			Destroy(m_Points[i].gameObject);
		}else{
			DestroyImmediate(m_Points[i].gameObject);
		}
		m_Points.RemoveAt(i);
	}
}
