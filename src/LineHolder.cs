/*
 * Keeps an ordered set of line parts under one object, each a child GameObject carrying one
 * BaseDrawing-derived component, and stores each part's LineTypes in a parallel list at the same
 * index. AddPart creates the child and hands it to SetType, which swaps the component class while
 * carrying the points over. The other methods take a part index and forward to that part's
 * drawing; object-placement parts also get their source object and instance rebuilds from here.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class LineHolder : MonoBehaviour {
	public LineDirections m_Direction                = LineDirections.STRAIGHT;
	[HideInInspector]
	public List<BaseDrawing> m_PartObjects           = new List<BaseDrawing> ();
	[HideInInspector]
	public List<LineTypes> m_PartTypes               = new List<LineTypes> ();
	public GameObject AddPart(LineTypes type = LineTypes.OBJECT){
		GameObject go           = new GameObject ();
		go.transform.parent     = gameObject.transform;
		go.name                 = LineTypes.OBJECT.ToString();
		BaseDrawing drawing     = go.AddComponent<BaseDrawing> ();
		m_PartObjects.Add (drawing);
		// START is stored first as a placeholder, so SetType sees a different type and swaps the
		// component. When type is START itself, no swap happens and the part keeps its plain
		// BaseDrawing and the name set above.
		m_PartTypes.Add (LineTypes.START);
		SetType (type, m_PartTypes.Count - 1);
		return go;
	}

	public void RemovePart(int i){
		DestroyImmediate (m_PartObjects [i].gameObject);
		m_PartObjects.RemoveAt (i);
		m_PartTypes.RemoveAt (i);
	}

	public void TogglePartsIcons(int i){
		m_PartObjects [i].ShowIcon (!m_PartObjects [i].m_ShowIcons);
	}

	public void AddPartsPoint(int i){
		m_PartObjects [i].AddPoint (null);
	}

	public void SetType(LineTypes type, int i){
		if (type != m_PartTypes [i]) {
			Debug.Log("changing to: " + type.ToString());
			m_PartTypes [i] = type;
			GameObject go = m_PartObjects [i].gameObject;
			List<Transform> points = m_PartObjects[i].m_Points;
			// The point list reference is taken before the old component is destroyed, so the new
			// component can be given the same points.
			DestroyImmediate (m_PartObjects[i]);
			// LineSysTypes.m_Types is indexed by the enum's integer value, so its order must
			// follow LineTypes.
			m_PartObjects[i] = (BaseDrawing)go.AddComponent (LineSysTypes.m_Types[(int)type]);
			go.name = type.ToString();
			m_PartObjects [i].m_Type = type;
			m_PartObjects [i].Init();
			m_PartObjects[i].SetPoints(points);
			// Object parts always take part 0 as their path; while part 0 is not a PathDrawing
			// (for example this part itself) they get no path.
			if(type == LineTypes.OBJECT){
				((ObjectDrawing)m_PartObjects [i]).m_Path = m_PartObjects [0] as PathDrawing;
			}
		}
	}

	public void SetObject(GameObject source, int i){
		if (m_PartObjects [i] is ObjectDrawing || m_PartObjects[i] is ObjectDrawingOffset) {
			if(source != ((ObjectDrawing)m_PartObjects[i]).m_SourceObject){
				((ObjectDrawing)m_PartObjects [i]).m_SourceObject = source;
				m_PartObjects[i].gameObject.name = source.name;
			}
		}
	}

	public void ReinstantiateObjects(){
		for (int i = 0; i < m_PartObjects.Count; i++) {
			if(m_PartObjects[i] is ObjectDrawing) {
				((ObjectDrawing)m_PartObjects[i]).ReinstantiateObjects();
			}
			if(m_PartObjects[i] is ObjectDrawingOffset) {
				((ObjectDrawingOffset)m_PartObjects[i]).ReinstantiateObjects();
			}
		}
	}

	public void DeleteInstances(){
		for (int i = 0; i < m_PartObjects.Count; i++) {
			if(m_PartObjects[i] is ObjectDrawing) {
				((ObjectDrawing)m_PartObjects[i]).DeleteInstances();
			}
			if(m_PartObjects[i] is ObjectDrawingOffset) {
				((ObjectDrawingOffset)m_PartObjects[i]).DeleteInstances();
			}
		}
	}
}
