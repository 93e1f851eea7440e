/*
 * A flying enemy with its own phase counter that follows the same swinging, bobbing path as
 * EnemyFlying but never turns toward its motion or the player.
 */
using UnityEngine;

public class EnemyDodo : EnemyFlying
{
    private float m_DeltaTime;

    protected override void ProcessMovement()
    {
        m_DeltaTime += Time.deltaTime * m_Speed;
        Vector3 vSlideVector = Vector3.zero;

        // The phase is treated as degrees: with m_Speed 2 and modifier 2 the angle grows 4° per
        // second, so one full swing takes 90 s.
        vSlideVector.x = transform.forward.x * Mathf.Cos(m_DeltaTime * m_HorizontalPathModifier / 180 * Mathf.PI) * m_HorizontalRange;
        vSlideVector.y = Mathf.Sin(m_DeltaTime * m_VerticalPathModifier / 180 * Mathf.PI) * m_VerticalRange;
        vSlideVector.z = transform.forward.z * Mathf.Cos(m_DeltaTime * m_HorizontalPathModifier / 180 * Mathf.PI) * m_HorizontalRange;

        m_Model.position = m_InitPosition + vSlideVector;

        // if it's not moving 
        if (Mathf.Abs(m_HorizontalRange) < 0.1f || m_Speed < 0.1f)
        {
            m_Model.transform.localEulerAngles = new Vector3(0, 180, 0);
        }
    }
}
