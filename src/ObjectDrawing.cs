/*
 * Places a copy of a source object at each of its points, keeping m_Instances indexed in step with
 * m_Points, and in the editor snaps those points onto the nearest segment of a linked PathDrawing.
 * AddPoint and DeletePoint create or dispose of the matching instance. Snap runs from Process
 * outside play mode and moves both the points and their instances. The closest-point math works in
 * the horizontal XZ plane, so each point keeps its own height.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
public class ObjectDrawing : BaseDrawing {
	public bool m_Snap              = false;
	public Vector3 m_Offset      	= Vector3.zero;
	public PathDrawing m_Path;
	public GameObject m_SourceObject;
	public List<GameObject>m_Instances      = new List<GameObject>();

	public override void Init(){
		m_Snap = true;
	}
	public override void SetPoints(List<Transform>p){
			base.SetPoints(p);
			// Props past the new point count are destroyed and dropped, so both lists keep the same length.
			while(m_Instances.Count > m_Points.Count) {
				DestroyImmediate(m_Instances[m_Instances.Count - 1]);
				m_Instances.RemoveAt(m_Instances.Count - 1);
			}
			// Each remaining instance is destroyed and replaced by a fresh copy at its point. The
			// list is not grown when there are more points than instances.
			for(int i = 0; i < m_Instances.Count; i++) {
				DestroyImmediate(m_Instances[i]);
				GameObject instance        = Instantiate(m_SourceObject);
				instance.name              = "Obj" + i.ToString();
				instance.transform.parent  = gameObject.transform;
				instance.transform.position = m_Points[i].transform.position;
				m_Instances[i]         = instance;
			}
	}
	protected override void Process ()
	{
		if(!Application.isPlaying) {
			Snap();
		}
	}
	public void DeleteInstances(){
		for(int i = 0; i < m_Instances.Count; i++) {
			if(m_Instances[i] != null) {
				DestroyImmediate(m_Instances[i], true);
			}
		}
	}

	public void ReinstantiateObjects(){
		//Go through all m_Points;
		for (int i = 0; i < m_Points.Count; i++) {
			//delete the source object instance
			DestroyImmediate(m_Instances[i]);
			//Spawn a new source object
			Transform newObject     = m_SourceObject.transform.Spawn();
			newObject.name          = gameObject.name + i;
			newObject.parent        = m_Points[i];
			newObject.position      = m_Points[i].transform.position;
			// Only the point's Y rotation is used, so the instance stays upright. The instance is
			// also parented to the point itself.
			newObject.transform.eulerAngles = new Vector3(0.0f, m_Points[i].eulerAngles.y, 0.0f);
			newObject.transform.localScale = Vector3.one;
			m_Instances[i] = newObject.gameObject;
		}
	}

	/// <summary>
	/// firstSegment limits which path segments are searched; firstPoint limits which points get
	/// snapped.
	/// </summary>
	public virtual void Snap(int firstSegment = 0, int firstPoint = 0){
		//Snap the m_Points; to PathDrawing m_Points
		if(m_Path != null && m_Path.m_Points.Count > 1) {
			// Each point from firstPoint on is tested against the segments from firstSegment to
			// the last. The segment with the smallest horizontal distance wins, and a tie keeps
			// the earlier segment.
			for(int i = firstPoint; i < m_Points.Count; i++) {
				float minDistance = float.MaxValue;
				int closest = firstSegment;
				Vector3 closestPoint = Vector3.zero;
				for(int i2 = firstSegment; i2 < m_Path.m_Points.Count - 1; i2++) {
					Vector3 p = new Vector3(m_Points[i].position.x, 0.0f, m_Points[i].position.z);
					Vector3 p1 = new Vector3(m_Path.m_Points[i2].position.x, 0.0f, m_Path.m_Points[i2].position.z);
					Vector3 p2 = new Vector3(m_Path.m_Points[i2 + 1].position.x, 0.0f, m_Path.m_Points[i2 + 1].position.z);
					float segmentDistance = Vector3.Distance(p, GetClosestPoint(p1, p2, p, true));
					//if it is the shortest distance;
					if(segmentDistance < minDistance) {
						minDistance = segmentDistance;
						closest = i2;
					}
				}
				closestPoint = GetClosestPoint(m_Path.m_Points[closest].position, m_Path.m_Points[closest + 1].position, m_Points[i].position, true);
				// The point keeps its own height, takes its X and Z from the projection, and takes
				// its yaw from the start point of the chosen segment.
				m_Points[i].position = new Vector3(closestPoint.x, m_Points[i].position.y, closestPoint.z);
				m_Points[i].eulerAngles = new Vector3(0.0f, m_Path.m_Points[closest].eulerAngles.y, 0.0f);
				// An entry can be null when AddPoint ran without a source object.
				if(m_Instances[i] != null) {
					m_Instances[i].transform.position = m_Points[i].position;
					m_Instances[i].transform.eulerAngles = new Vector3(0.0f, m_Path.m_Points[closest].eulerAngles.y, 0.0f);
				}
			}
		}
	}

	public override GameObject AddPoint(Transform trans = null){
		GameObject go       = base.AddPoint(trans);
		if(trans != null) {
			go.transform.position = trans.position;
		}
		if(m_SourceObject == null) {
			Debug.LogWarning("Source object is null!");
			// A null entry keeps m_Instances aligned with m_Points when no source object is set.
			m_Instances.Add(null);
			return go;
		}
		Transform newObject = m_SourceObject.transform.Spawn();
		newObject.name      = gameObject.name + m_Instances.Count;
		newObject.parent    = go.transform;
		m_Instances.Add(newObject.gameObject);
		if(!Application.isPlaying) {
			newObject.position  = go.transform.position;
			AddReselectComponentRecursively(newObject);
			// In the editor, each GenerationObject component on the source is added to the new
			// point, and its public fields are copied over by name.
			Component[] comps = m_SourceObject.GetComponents<GenerationObject>();
			for (int i = 0; i < comps.Length; i++) {
				System.Type t = comps[i].GetType();
				go.AddComponent(t);
				FieldInfo[] infos = t.GetFields();
				foreach(FieldInfo info in infos) {
					object value = ParameterHelper.GetField(comps[i], info.Name);
					ParameterHelper.SetField(go.GetComponent(t), info.Name, value);
				}
			}
		} else {
			// In play mode the instance is placed at this drawing's position rather than at the
			// point.
			newObject.position  = transform.position;
		}

		return go;
	}
	void AddReselectComponentRecursively(Transform trans){
		foreach (Transform tr in trans) {
			AddReselectComponentRecursively(tr);
		}
	}

	public override void DeletePoint(int i){
		if(Application.isPlaying) {
			// In play mode the instance is recycled only when it is active and the point has
			// exactly one child.
			if(m_Instances[i] != null && m_Instances[i].activeInHierarchy && m_Points[i].childCount == 1) {
				m_Instances[i].transform.Recycle();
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
	public override void DeleteAllPoints(){
		// Deleting from the last index down keeps the remaining indices valid while both lists
		// shrink.
		for (int i = m_Points.Count - 1; i >= 0 ; i--) {
			DeletePoint(i);
		}
	}
	private Vector3 GetClosestPoint(Vector3 A, Vector3 B, Vector3 P, bool segmentClamp){
		Vector3 AP = P - A;       //Vector from A to P   
		Vector3 AB = B - A;       //Vector from A to B

		float magnitudeAB = AB.x*AB.x + AB.z*AB.z; //Magnitude of AB vector (it's length squared)     
		float ABAPproduct = AP.x*AB.x + AP.z*AB.z; //The DOT product of a_to_p and a_to_b     
		// Example: A=(0,0,0), B=(10,0,0), P=(4,2,3) gives a dot product of 40 over a squared
		// length of 100, so t=0.4 and the result is (4,0,0). With segmentClamp, t is held to 0..1,
		// so the result stays on the segment.
		float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  
		//Check if P projection is over vectorAB     
		if(segmentClamp)
		{
			if(distance < 0)     
			{
				distance = 0;
			}
			else if(distance > 1)
			{
				distance = 1;
			}
		}
		return A + AB * distance;
	}

	private Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle) {
		// Rotates point about pivot by the given rotation.
		return angle * (point - pivot) + pivot;
	
	}
}
