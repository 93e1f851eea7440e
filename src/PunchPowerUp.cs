/*
 * A punch power-up. It instantiates the punch trigger prefab 2 units above the user and makes the
 * user's collider ignore it. It then initializes the TriggerPunch and sets it up with the user, a
 * launch velocity and a duration.
 */
using UnityEngine;

public class PunchPowerUp : PowerUp
{
    public Vector3 Velocity = new Vector3(0, 10, -8);
    public float Duration = 0.5f;

    public override void Activate(CustomCharacterMotor motor)
    {
		GameObject box = GameObject.Instantiate(App.m_Instance.Get<Prefabs>().m_TriggerPunch);
        Collider boxCollider = box.GetComponent<Collider>();

        // Don't hit the thing that fired it.
		Physics.IgnoreCollision(motor.GetComponent<Collider>(), boxCollider);

        box.transform.position = motor.transform.position + new Vector3(0.0f, 2.0f, 0.0f);
        box.GetComponentInChildren<TriggerPunch>().Init();
        // Init runs on the same TriggerPunch before Setup.
        box.GetComponentInChildren<TriggerPunch>().Setup(motor.gameObject, Velocity, Duration);
    }

    public override bool ShouldBeUsed(CustomCharacterMotor motor) { return true; }

    public override string GetName() { return "PunchBox"; }
}
