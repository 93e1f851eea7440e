/*
 * Builds a Unity Mesh by sweeping a cross-section, the m_StartingV Transforms, along a path, the
 * m_PathPoints Transforms. For each path point it places a ring of cross-section vertices rotated
 * by that point's rotation, then stitches each ring to the one before with two triangles per quad.
 * Callers set both lists first and then call CreatePathMesh, which rebuilds the vertex, UV and
 * triangle lists and refills the same reused Mesh instance. DrawSideLine and ShowPoints rework the
 * stored lists afterwards, treating them as rings of m_StartingV.Count entries. They change only
 * those lists, because the Mesh holds arrays copied by ToArray.
 */
using UnityEngine;
using System.Collections.Generic;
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
    List<Vector3> m_Vertices = new List<Vector3>();
    List<Vector2> m_UV = new List<Vector2>();
    List<int> m_Triangles = new List<int>();
    #endregion
    #endregion
    #region METHODS
    public CreateMesh()
    {
        m_Vertices.Capacity = 1000;
        m_UV.Capacity = 1000;
        m_Triangles.Capacity = 3000;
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


    public void DrawSideLine()
    {
        for (int nI = 0; nI < m_StartingV.Count; nI++)
        {
            // A vertex index is ring * count + column. For each column this compares the direction
            // into and out of every interior ring.
            for (int nP = 1; nP < m_Vertices.Count / m_StartingV.Count - 1; nP++)
            {
                Vector3 prev = (m_Vertices[nP * m_StartingV.Count + nI] - m_Vertices[(nP - 1) * m_StartingV.Count + nI]).normalized;
                Vector3 next = (m_Vertices[(nP + 1) * m_StartingV.Count + nI] - m_Vertices[(nP) * m_StartingV.Count + nI]).normalized;

                float dot = Vector3.Dot(prev, next);
                // A negative dot product means the column turns back by more than 90 degrees, so
                // both vertices collapse to their midpoint. Example: x = 0, 2, 1 gives directions
                // +1 and -1, a dot of -1, and rings 1 and 2 both become x = 1.5.
                if (dot < 0)
                {
                    Vector3 middlePoint = (m_Vertices[nP * m_StartingV.Count + nI] + m_Vertices[(nP + 1) * m_StartingV.Count + nI]) / 2;
                    m_Vertices[nP * m_StartingV.Count + nI] = middlePoint;
                    m_Vertices[(nP + 1) * m_StartingV.Count + nI] = middlePoint;
                }
            }
        }

    }

    public void ShowPoints()
    {
        for (int i = 0; i < m_StartingV.Count; ++i)
        {
            float uvAdd = 0;
            // Accumulates the distance travelled along each column, scaled by 1/10, and adds the
            // running total to the V of the previous ring's UV. Example: steps of 10 and 20 add 1
            // to ring 0 and 3 to ring 1.
            for (int j = 1; j < m_Vertices.Count / m_StartingV.Count; ++j)
            {
                Vector3 pos = m_Vertices[j * m_StartingV.Count + i];
                Vector3 posPrev = m_Vertices[((j - 1) * m_StartingV.Count) + i];
                uvAdd += Vector3.Distance(pos, posPrev) / 10;
                m_UV[(j - 1) * m_StartingV.Count + i] += new Vector2(0, uvAdd);
            }
        }
    }

    public Mesh CreatePathMesh()
    {
        Debug.Log("mesh");
        m_Vertices.Clear();
        m_UV.Clear();
        m_Triangles.Clear();
        float distanceSum = 0;
        // distanceSum is the total length of the cross-section polyline, and every U step is
        // divided by it.
        for (int i = 0; i < m_StartingV.Count - 1; ++i)
        {
            distanceSum += Vector3.Distance(m_StartingV[i].position, m_StartingV[i + 1].position);
        }
        for (int i = 0; i < m_StartingV.Count; ++i)
        {
            // An unrotated seed ring at the first path point comes before the loop's rings. The
            // lists therefore hold one more ring than there are path points, and every loop ring
            // has a predecessor to stitch to.
            m_Vertices.Add(m_PathPoints[0].position + m_StartingV[i].position);
        }
        for (int i = 0; i < m_StartingV.Count; ++i)
        {
            // Seed ring V runs from 0 to (n-1)/n. For example, n = 4 gives 0, 0.25, 0.5 and 0.75.
            m_UV.Add(new Vector2(0, i * 1f / m_StartingV.Count));
        }
        for (int p = 0; p < m_PathPoints.Count; ++p)
        {
            //current to last angle
            float cornerDeviation = 0;
            if (p > 0 && p < m_PathPoints.Count - 1)
            {
                // How far the corner angle at an interior path point is from a right angle. It
                // stays 0 at the first and last path points.
                cornerDeviation = Mathf.Abs(Vector3.Angle(m_PathPoints[p - 1].position - m_PathPoints[p].position,
                                            m_PathPoints[p + 1].position - m_PathPoints[p].position) - 90);
            }

            if (cornerDeviation != 1510)
            {
                for (int i = 0; i < m_StartingV.Count; ++i)
                {
                    // The vertex is offset by the cross-section position and then rotated about
                    // the path point by that point's rotation.
                    m_Vertices.Add(m_StartingV[i].position + m_PathPoints[p].position);
                    m_Vertices[m_Vertices.Count - 1] = RotateAroundPoint(m_Vertices[m_Vertices.Count - 1], m_PathPoints[p].position, m_PathPoints[p].rotation);

                    float uStep = 0;
                    if (p > 0)
                    {
                        // The U advance is this vertex's distance from the same column in the
                        // previous ring, divided by the cross-section length. It also draws a red
                        // debug line to that vertex lasting 500 seconds, and both marker objects
                        // are destroyed immediately.
                        uStep = Vector3.Distance(m_Vertices[m_Vertices.Count - 1], m_Vertices[m_Vertices.Count - m_StartingV.Count - 1]) / distanceSum;
                        GameObject marker = new GameObject();
                        marker.transform.position = m_Vertices[m_Vertices.Count - 1];
                        marker.name = p + "_" + i;
                        GameObject prevMarker = new GameObject();
                        prevMarker.transform.position = m_Vertices[m_Vertices.Count - m_StartingV.Count - 1];
                        prevMarker.name = p + "_" + i;
                        Debug.DrawLine(marker.transform.position, prevMarker.transform.position, Color.red, 500);
                        Object.DestroyImmediate(marker);
                        Object.DestroyImmediate(prevMarker);
                    }

                    // Before the add, m_UV.Count - n is the same column one ring back. U therefore
                    // accumulates per column, while V is copied from the seed ring's entry for
                    // column i.
                    Vector2 lastUV = m_UV[m_UV.Count - m_StartingV.Count];
                    m_UV.Add(m_UV[i] + new Vector2(lastUV.x + uStep, 0));

                    // Column 0 has no left neighbour. Every other column closes the quad between
                    // columns i-1 and i of this ring and the previous one. Example with n = 3,
                    // ring 1, column 1 at vertex 4: triangles (4,1,0) and (4,0,3).
                    if (i != 0)
                    {

                        m_Triangles.Add(m_Vertices.Count - 1);
                        m_Triangles.Add(m_Vertices.Count - 1 - m_StartingV.Count);
                        m_Triangles.Add(m_Vertices.Count - 2 - m_StartingV.Count);

                        m_Triangles.Add(m_Vertices.Count - 1);
                        m_Triangles.Add(m_Vertices.Count - 2 - m_StartingV.Count);
                        m_Triangles.Add(m_Vertices.Count - 2);
                    }
                }
            }
        }
        m_Mesh.Clear();

        m_Mesh.vertices = m_Vertices.ToArray();
        m_Mesh.uv = m_UV.ToArray();
        m_Mesh.triangles = m_Triangles.ToArray();
        m_Mesh.RecalculateNormals();
        return m_Mesh;
    }
    /// <summary>
    /// Shifts the point to be relative to the pivot, applies the quaternion, then shifts it back.
    /// </summary>
    Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle)
    {
        return angle * (point - pivot) + pivot;
    }

    #endregion
}
