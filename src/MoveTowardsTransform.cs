using UnityEngine;

/// <summary>
/// Pulls its object toward a moving transform, such as a coin toward the runner's magnet; on
/// arrival the end delegate runs once and the mover removes itself.
/// </summary>
public class MoveTowardsTransform : MonoBehaviour
{
    Transform m_Target;
    VoidDelegate m_EndDelegate;
    /// <summary>
    /// Units a second, well above a flying runner's 18, so the object catches up.
    /// </summary>
    float m_Speed = 50.0f;

    public void SetTarget(Transform target)
    {
        m_Target = target;
    }

    public void SetEndDelegate(VoidDelegate del)
    {
        m_EndDelegate = del;
    }

    void Update()
    {
        if (!m_Target)
            return;
        transform.position = Vector3.MoveTowards(transform.position, m_Target.position, m_Speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, m_Target.position) < 0.1f)
        {
            if (m_EndDelegate != null)
                m_EndDelegate();
            Destroy(this);
        }
    }
}
