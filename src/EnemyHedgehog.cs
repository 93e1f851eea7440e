/*
 * A patrolling enemy whose ordinary hits on the player always pass the force-attack flag, and
 * which stops and attacks when the player enters its trigger.
 */
using UnityEngine;

public class EnemyHedgehog : EnemyMoving
{
    public override void Init()
    {
        base.Init();
        m_ForceAttack = true;
        EnableRenderers(true);
    }

    protected override void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("Player"))
        {
            m_MovingForward = false;
            m_Speed = 0f;
            m_Animator.SetTrigger("Attack");
        }
    }
}
