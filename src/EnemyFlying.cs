/*
 * Moves a flying enemy's model on a looping path around m_InitPosition. The path combines a cosine
 * swing of m_HorizontalRange along the holder's forward axis with a sine bob of m_VerticalRange,
 * each with its own frequency modifier. When the player enters the model's trigger, it plays
 * Attack and from then on turns toward the reversed forward axis. Otherwise it faces the way it
 * moved since the last frame, or a fixed pose when range or speed is near zero.
 */
using UnityEngine;

public class EnemyFlying : EnemyBase
{
    /// <summary>
    /// Scales how fast each phase advances; with horizontal 2 and vertical 3 the model bobs one and
    /// a half times per horizontal swing, tracing a looping figure.
    /// </summary>
    [Range(1, 10)]
    public int m_HorizontalPathModifier = 2;
    [Range(1, 10)]
    public int m_VerticalPathModifier = 3;
    private float m_Delta;
    private Vector3 m_LastPosition;

    private bool m_LookAtPlayer;

    public override void Init()
    {
        m_Model = transform.Find("Model");
        m_Animator = m_Model.GetComponent<Animator>();

        m_Model.GetComponent<CollisionDelegate>().SetDelegate(new CollisionDel(Collision));
        m_Model.GetComponent<CollisionDelegate>().SetTriggerDelegate(new CollisionDel(AttackAnimation));

        WakeUp();

        EnableRenderers(true);

        if (m_InitScale != new Vector3(-1, -1, -1))
        {
            m_Model.transform.localScale = m_InitScale;
        }

        // Each reuse starts out following its path rather than facing the player.
        m_LookAtPlayer = false;
    }

    protected override void ProcessMovement()
    {
        m_Delta += Time.deltaTime * m_Speed;
        Vector3 vSlideVector = Vector3.zero;

        vSlideVector.x = transform.forward.x * Mathf.Cos(m_Delta * m_HorizontalPathModifier / 180 * Mathf.PI) * m_HorizontalRange;
        vSlideVector.y = Mathf.Sin(m_Delta * m_VerticalPathModifier / 180 * Mathf.PI) * m_VerticalRange;
        vSlideVector.z = transform.forward.z * Mathf.Cos(m_Delta * m_HorizontalPathModifier / 180 * Mathf.PI) * m_HorizontalRange;

        m_Model.position = m_InitPosition + vSlideVector;

        if (m_LookAtPlayer)
        {
            RotateTowardsPosition(transform.forward * -1f);
        }
        else if (Mathf.Abs(m_HorizontalRange) < 0.1f || m_Speed < 0.1f)
        {
            m_Model.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
        else
        {
            // The direction comes from the change since the previous frame, which m_LastPosition
            // keeps below.
            RotateTowardsPosition((m_Model.position - m_LastPosition).normalized);
        }

        m_LastPosition = m_Model.position;
    }

    protected virtual void AttackAnimation(GameObject g)
    {
        if (g.CompareTag("Player"))
        {
            m_LookAtPlayer = true;
            m_Animator.SetTrigger("Attack");
        }
    }
}
