/*
 * Walks an enemy's model back and forth along the holder's forward axis, at the model's current
 * height. The two end points lie half of m_HorizontalRange ahead of and behind the holder. Init
 * records the inspector speed once so each reuse restores it, because touching the player sets the
 * speed to zero and plays the Attack animation. Being stunned drops any carried coin. This class
 * never counts down the stun, so a stunned walker stays down until Init runs again.
 */
using UnityEngine;

public class EnemyMoving : EnemyBase
{
    public bool m_MovingForward;

    private Vector3 m_ForwardVector;
    private Vector3 m_BackwardVector;
    private Vector3 m_CenterVector;

    /// <summary>
    /// -1 means the starting speed has not been captured yet.
    /// </summary>
    private float m_InitSpeed = -1f;

    public override void Init()
    {
        m_Model = transform.Find("Model");

        // Without a Model child nothing else is set up.
        if (m_Model == null) return;

        if (m_InitScale != new Vector3(-1, -1, -1))
        {
            m_Model.transform.localScale = m_InitScale;
        }

        m_Model.GetComponent<CollisionDelegate>().SetDelegate(new CollisionDel(Collision));
        m_Animator = m_Model.GetComponent<Animator>();
        ResetFrenzy();
        WakeUp();

        if (m_InitSpeed == -1f)
        {
            m_InitSpeed = m_Speed;
        }

        EnableRenderers(true);

        Reset();
    }

    void Reset()
    {
        m_Speed = m_InitSpeed;
    }

    protected virtual void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Player"))
        {
            m_MovingForward = false;
            m_Speed = 0f;
            m_Animator.SetTrigger("Attack");
        }
    }

    protected override void ProcessMovement()
    {
        if (m_HorizontalRange == 0 || m_Speed == 0)
        {
            m_Animator.SetFloat("Speed", 0f);
        }
        else
        {
            m_Animator.SetFloat("Speed", 1f);
        }

        // E.g. range 5 facing +Z puts the end points 2.5 m ahead of and 2.5 m behind the holder.
        m_ForwardVector = new Vector3(transform.forward.x * m_HorizontalRange / 2f, 0, transform.forward.z * m_HorizontalRange / 2f);
        m_BackwardVector = new Vector3(transform.forward.x * m_HorizontalRange / 2f * -1f, 0, transform.forward.z * m_HorizontalRange / 2f * -1f);

        //position on the ground
        m_CenterVector = new Vector3(transform.position.x, m_Model.position.y, transform.position.z);

        if (m_MovingForward)
        {
            RotateTowardsPosition(m_ForwardVector);
            m_Model.position = Vector3.MoveTowards(m_Model.position, m_CenterVector + m_ForwardVector, Time.deltaTime * m_Speed);
            // Direction flips once within 0.5 m of the target, so the model turns slightly before
            // each end point.
            if (Vector3.Distance(m_Model.position, m_CenterVector + m_ForwardVector) < 0.5f)
            {
                m_MovingForward = !m_MovingForward;
            }
        }
        else
        {
            RotateTowardsPosition(m_BackwardVector);
            m_Model.position = Vector3.MoveTowards(m_Model.position, m_CenterVector + m_BackwardVector, Time.deltaTime * m_Speed);
            if (Vector3.Distance(m_Model.position, m_CenterVector + m_BackwardVector) < 0.5f)
            {
                m_MovingForward = !m_MovingForward;
            }
        }
    }

    protected override void ProcessDizzy()
    {

    }

    public override void SetDizzy()
    {
        base.SetDizzy();
        DropCoin();
    }

    protected override void WakeUp()
    {
        base.WakeUp();

        m_Animator.SetBool("Dizzy", false);
    }
}
