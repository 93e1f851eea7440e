using UnityEngine;

/// <summary>
/// Scales its object from its scale at SetTarget to the target. The speed is the share of the way
/// covered each second, so speed 1/duration arrives in duration seconds; then the end delegate runs
/// once.
/// </summary>
public class ScaleTowardsVector : MonoBehaviour
{
    Vector3 m_Start;
    Vector3 m_Target;
    float m_Speed = 1;
    float m_Progress;
    VoidDelegate m_EndDelegate;

    public void SetTarget(Vector3 target)
    {
        m_Start = transform.localScale;
        m_Target = target;
        m_Progress = 0;
    }

    public void SetSpeed(float speed)
    {
        m_Speed = speed;
    }

    public void SetEndDelegate(VoidDelegate del)
    {
        m_EndDelegate = del;
    }

    void Update()
    {
        m_Progress = Mathf.MoveTowards(m_Progress, 1, m_Speed * Time.deltaTime);
        transform.localScale = Vector3.Lerp(m_Start, m_Target, m_Progress);
        if (m_Progress >= 1)
        {
            enabled = false;
            if (m_EndDelegate != null)
                m_EndDelegate();
        }
    }
}
