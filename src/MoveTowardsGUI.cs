using UnityEngine;

/// <summary>
/// Flies its object to a HUD panel. Each frame the panel's screen point is turned into a world point
/// m_Z in front of the camera and the object moves toward it at m_Speed units a second. On arrival
/// the end delegate runs, the object is recycled if asked, and the mover removes itself.
/// </summary>
public class MoveTowardsGUI : MonoBehaviour
{
    RectTransform m_Target;
    float m_Speed = 1;
    bool m_Recycle;
    VoidDelegate m_EndDelegate;
    /// <summary>
    /// Depth in front of the camera; below 0 it is taken from the object's depth on the first frame.
    /// </summary>
    float m_Z = -1;
    Transform m_Camera;
    Vector3 m_LastCameraPosition;

    public void SetTarget(RectTransform target)
    {
        m_Target = target;
    }

    public void SetSpeed(float speed)
    {
        m_Speed = speed;
    }

    public void SetRecycle(bool value)
    {
        m_Recycle = value;
    }

    public void SetEndDelegate(VoidDelegate del)
    {
        m_EndDelegate = del;
    }

    public void SetZ(float z)
    {
        m_Z = z;
    }

    /// <summary>
    /// Uses this camera and carries the object along with its movement, so a camera following the
    /// runner does not leave the flight behind.
    /// </summary>
    public void Compensate(GameObject cameraObject)
    {
        m_Camera = cameraObject.transform;
        m_LastCameraPosition = m_Camera.position;
    }

    void Update()
    {
        if (!m_Target)
            return;
        Camera cam = m_Camera ? m_Camera.GetComponent<Camera>() : Camera.main;
        if (m_Camera)
        {
            transform.position += m_Camera.position - m_LastCameraPosition;
            m_LastCameraPosition = m_Camera.position;
        }
        if (m_Z < 0)
            m_Z = Vector3.Dot(transform.position - cam.transform.position, cam.transform.forward);

        // The HUD canvas is a screen-space overlay, so the panel's position is its screen point.
        Vector3 target = cam.ScreenToWorldPoint(new Vector3(m_Target.position.x, m_Target.position.y, m_Z));
        transform.position = Vector3.MoveTowards(transform.position, target, m_Speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target) < 0.01f)
        {
            if (m_EndDelegate != null)
                m_EndDelegate();
            if (m_Recycle)
                gameObject.Recycle();
            Destroy(this);
        }
    }
}
