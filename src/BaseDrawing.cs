/*
 * Holds an ordered list of point Transforms that form a polyline. It draws the polyline as debug
 * lines, turns the points to face along it, and creates or destroys point GameObjects parented
 * under this object. Subclasses override the virtual members: Process is the drawing step,
 * LookForward orients the points, and AddPoint and DeletePoint keep the list and the child objects
 * in step.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BaseDrawing : MonoBehaviour
{
    #region FIELDS
    #region PUBLIC
    public bool m_ShowIcons;
    public bool m_ShowPoints;
    public LineTypes m_Type;
    public List<Transform> m_Points = new List<Transform>();
    public Color m_Color = Color.white;
    #endregion
    #endregion
    #region METHODS
    public virtual void Init()
    {
    }
    public virtual void SetPoints(List<Transform> p)
    {
        m_Points = p;
    }

    protected virtual void Process()
    {
        // At least two points are needed to form a segment. If any entry is null, for example a
        // point object that was destroyed, the whole list is emptied instead of the gap being
        // skipped.
        if (m_Points.Count > 1)
        {
            for (int i = 0; i < m_Points.Count - 1; i++)
            {
                if (m_Points[i] == null || m_Points[i + 1] == null)
                {
                    m_Points.Clear();
                    Debug.LogWarning("Some points were deleted!");
                    break;
                }
                else
                {
                    Debug.DrawLine(m_Points[i].position, m_Points[i + 1].position, m_Color);
                }
            }
        }
    }
    public void LookForward()
    {
        if (m_Points.Count > 1)
        {
            for (int i = 0; i < m_Points.Count - 1; i++)
            {
                m_Points[i].LookAt(m_Points[i + 1]);
            }
            // The last point has no successor, so it copies the rotation of the point before it.
            m_Points[m_Points.Count - 1].rotation = m_Points[m_Points.Count - 2].rotation;
        }
    }

    #region ADD/DEL POINT
    public virtual GameObject AddPoint(Transform trans)
    {
        GameObject go = new GameObject();
        go.name = m_Points.Count.ToString();
        // A new point starts at the current last point's position, or at the world origin when the
        // list is empty, and is named after its index at creation.
        if (m_Points.Count > 0)
            go.transform.position = m_Points[m_Points.Count - 1].position;

        m_Points.Add(go.transform);
        go.transform.parent = transform;
        if (m_ShowPoints)
            IconManager.SetIcon(go, IconManager.LabelIcon.Blue);

        return go;
    }

    public virtual void DeleteAllPoints()
    {
        // Deletes from the end so that removing an entry does not shift the indices still to be
        // visited.
        for (int i = m_Points.Count - 1; i >= 0; --i)
        {
            DeletePoint(i);
        }
    }
    public virtual void DeletePoint(int i)
    {
        // Destroy is deferred and meant for play mode. In edit mode, where this class also runs
        // because of ExecuteInEditMode, DestroyImmediate is used.
        if (Application.isPlaying)
            Destroy(m_Points[i].gameObject);
        else
            DestroyImmediate(m_Points[i].gameObject);
        m_Points.RemoveAt(i);
    }
    #endregion
    #region Property gui

    public void ShowIcon(bool value)
    {
        for (int i = 0; i < m_Points.Count; ++i)
        {
            if (!value)
                IconManager.RemoveIcon(m_Points[i].gameObject);
            else
                IconManager.SetIcon(m_Points[i].gameObject, IconManager.LabelIcon.Blue);
        }

        m_ShowIcons = value;
    }
    #endregion
    #endregion
}
