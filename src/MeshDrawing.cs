/*
 * Builds a mesh along a PathDrawing's points with a CreateMesh helper and assigns it to this
 * object's MeshFilter.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class MeshDrawing : BaseDrawing {
	public PathDrawing m_Path;
	private CreateMesh m_MeshCreation;
	private List<Transform> m_MinimizedPath = new List<Transform>();
	public List<Transform> m_StartVertex    = new List<Transform> ();
	void Awake(){
		if(m_MeshCreation == null) {
			m_MeshCreation = new CreateMesh();
		}
	}

	protected override void Process ()
	{
		base.Process ();
	}

	public void SetPath(PathDrawing path){
		m_Path = path;
	}

	public void CreateMeshFromPath(int startpoint = 0){
		// Nothing is built until Awake has created the helper.
		if (m_MeshCreation != null) {
			if(m_StartVertex.Count > 0){
				m_MeshCreation.SetVertexPoints(m_StartVertex);
			}
			if(m_Path.m_Points.Count > 0){
				// Only path points from startpoint on are used, and m_UVIndex is set to
				// startpoint. For example, startpoint 3 on a 10-point path passes 7 points with UV
				// index 3.
				m_MinimizedPath.Clear();
				for(int i = startpoint; i < m_Path.m_Points.Count; i++) {
					m_MinimizedPath.Add(m_Path.m_Points[i]);
				}
				m_MeshCreation.SetPathPoints(m_MinimizedPath);
				m_MeshCreation.m_UVIndex = startpoint;
			}
			Mesh mesh                                    = m_MeshCreation.CreatePathMesh();
			
			this.GetComponent<MeshFilter>().sharedMesh   = mesh;
		}
	}
	void OnTriggerEnter(Collider c){
	}
}
