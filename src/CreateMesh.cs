using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Sweeps a cross-section (m_StartingV, N points) along the path points. Vertices are stored ring
/// by ring, so cross-section index i of ring r is at r*N+i.
/// </summary>
public class CreateMesh
{
    #region FIELDS
    #region PUBLIC
    public int m_UVIndex;
    #endregion
    #region PRIVATE
    List<Transform> m_PathPoints = new List<Transform>();
    List<Transform> m_StartingV = new List<Transform>();
    Mesh m_Mesh;
    List<Vector3> m_V = new List<Vector3>();
    List<Vector2> m_UV = new List<Vector2>();
    List<int> m_I = new List<int>();
    #endregion
    #endregion
    #region METHODS
    /// <summary>
    /// The mesh object is reused; CreatePathMesh clears it on every build.
    /// </summary>
    public CreateMesh()
    {
        m_V.Capacity = 1000;
        m_UV.Capacity = 1000;
        m_I.Capacity = 3000;
        if (m_Mesh == null)
            m_Mesh = new Mesh();
    }
    public void SetVertexPoints(List<Transform> list)
    {
        m_StartingV = list;
    }
    public void SetPathPoints(List<Transform> list)
    {
        m_PathPoints = list;
    }


    /// <summary>
    /// Along each cross-section line, where consecutive segments turn by more than 90° (dot below
    /// 0), both vertices collapse to their midpoint.
    /// </summary>
    public void DrawSideLine()
    {
        for (int nI = 0; nI < m_StartingV.Count; nI++)
        {
            for (int nP = 1; nP < m_V.Count / m_StartingV.Count - 1; nP++)
            {
                Vector3 prev = (m_V[nP * m_StartingV.Count + nI] - m_V[(nP - 1) * m_StartingV.Count + nI]).normalized;
                Vector3 next = (m_V[(nP + 1) * m_StartingV.Count + nI] - m_V[(nP) * m_StartingV.Count + nI]).normalized;

                float angle = Vector3.Dot(prev, next);
                if (angle < 0)
                {
                    Vector3 middlePoint = (m_V[nP * m_StartingV.Count + nI] + m_V[(nP + 1) * m_StartingV.Count + nI]) / 2;
                    m_V[nP * m_StartingV.Count + nI] = middlePoint;
                    m_V[(nP + 1) * m_StartingV.Count + nI] = middlePoint;
                }
            }
        }

    }

    public void ShowPoints()
    {
        for (int i = 0; i < m_StartingV.Count; ++i)
        {
            float uvAdd = 0;
            for (int j = 1; j < m_V.Count / m_StartingV.Count; ++j)
            {
                Vector3 pos = m_V[j * m_StartingV.Count + i];
                Vector3 posPrev = m_V[((j - 1) * m_StartingV.Count) + i];
                float add = Vector3.Distance(pos, posPrev) / 10;
                uvAdd += add;
                m_UV[(j - 1) * m_StartingV.Count + i] += new Vector2(0, uvAdd);
            }
        }
    }

    /// <summary>
    /// Needs at least one path point. The first ring is the unrotated cross-section at the first
    /// point, followed by one rotated ring per path point.
    /// </summary>
    public Mesh CreatePathMesh()
    {
        Debug.Log("mesh");
        m_V.Clear();
        m_UV.Clear();
        m_I.Clear();
        float distanceSum = 0;
        for (int i = 0; i < m_StartingV.Count - 1; ++i)
        {
            distanceSum += Vector3.Distance(m_StartingV[i].position, m_StartingV[i + 1].position);
        }
        for (int i = 0; i < m_StartingV.Count; ++i)
        {
            m_V.Add(m_PathPoints[0].position + m_StartingV[i].position);
        }
        for (int i = 0; i < m_StartingV.Count; ++i)
        {
            m_UV.Add(new Vector2(0, i * 1f / m_StartingV.Count));
        }
        for (int p = 0; p < m_PathPoints.Count; ++p)
        {
            //current to last angle
            float a = 0;
            if (p > 0 && p < m_PathPoints.Count - 1)
            {
                // How far the corner at this point deviates from a right angle, in degrees.
                a = Mathf.Abs(Vector3.Angle(m_PathPoints[p - 1].position - m_PathPoints[p].position,
                                            m_PathPoints[p + 1].position - m_PathPoints[p].position) - 90);
            }

            if (a != 1510)
            {
                for (int i = 0; i < m_StartingV.Count; ++i)
                {
                    m_V.Add(m_StartingV[i].position + m_PathPoints[p].position);
                    m_V[m_V.Count - 1] = RotateAroundPoint(m_V[m_V.Count - 1], m_PathPoints[p].position, m_PathPoints[p].rotation);

                    float xuv = 0;
                    if (p > 0)
                    {
                        // u grows by this vertex's distance from the same vertex in the previous
                        // ring, divided by the cross-section width.
                        xuv = Vector3.Distance(m_V[m_V.Count - 1], m_V[m_V.Count - m_StartingV.Count - 1]) / distanceSum;
                        GameObject g = new GameObject();
                        g.transform.position = m_V[m_V.Count - 1];
                        g.name = p + "_" + i;
                        GameObject g2 = new GameObject();
                        g2.transform.position = m_V[m_V.Count - m_StartingV.Count - 1];
                        g2.name = p + "_" + i;
                        Debug.DrawLine(g.transform.position, g2.transform.position, Color.red, 500);
                        Object.DestroyImmediate(g);
                        Object.DestroyImmediate(g2);
                    }

                    Vector2 lastUV = m_UV[m_UV.Count - m_StartingV.Count];
                    m_UV.Add(m_UV[i] + new Vector2(lastUV.x + xuv, 0));

                    // Two triangles join cross-section points i-1 and i between this ring and the
                    // previous one. Index 0 has no left neighbour.
                    if (i != 0)
                    {

                        m_I.Add(m_V.Count - 1);
                        m_I.Add(m_V.Count - 1 - m_StartingV.Count);
                        m_I.Add(m_V.Count - 2 - m_StartingV.Count);

                        m_I.Add(m_V.Count - 1);
                        m_I.Add(m_V.Count - 2 - m_StartingV.Count);
                        m_I.Add(m_V.Count - 2);
                    }
                }
            }
        }
        m_Mesh.Clear();

        m_Mesh.vertices = m_V.ToArray();
        m_Mesh.uv = m_UV.ToArray();
        m_Mesh.triangles = m_I.ToArray();
        m_Mesh.RecalculateNormals();
        return m_Mesh;
    }
    Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
    {
        return angle * (point - pivot) + pivot;
    }

    #endregion
}
