/*
 * A trap power-up. It instantiates the trap trigger prefab 2 units above the user and turns off
 * collisions between the trap's root collider and each player slot's collider. It also turns off
 * collisions between the user and the trap's first child collider. It then initializes the
 * TriggerTrap and sets it up with the user and the stun duration.
 */
using UnityEngine;

public class TrapPowerUp : PowerUp
{
    public float StunDuration = 2.0f;

    public override void Activate(CustomCharacterMotor motor)
    {
		GameObject trap = GameObject.Instantiate(App.m_Instance.Get<Prefabs>().m_TriggerTrap);
        Collider trapCollider = trap.GetComponent<Collider>();
        Prefabs prefabs = App.m_Instance.Get<Prefabs>();

        // Every slot up to GetMaxPlayers is read, so each must hold a player with a Collider.
        for (int i = 0; i < prefabs.GetMaxPlayers(); ++i)
        {
            Physics.IgnoreCollision(prefabs.GetPlayer(i).GetComponent<Collider>(), trapCollider);
        }
        // Don't hit the thing that fired it.
        Physics.IgnoreCollision(motor.GetComponent<Collider>(), trap.GetComponentInChildren<Collider>());

        trap.transform.position = motor.transform.position + new Vector3(0.0f, 2.0f, 0.0f);
        trap.GetComponentInChildren<TriggerTrap>().Init();
        trap.GetComponentInChildren<TriggerTrap>().Setup(motor.gameObject, StunDuration);
    }

    public override bool ShouldBeUsed(CustomCharacterMotor motor) { return true; }

    public override string GetName() { return "Trap"; }
}
