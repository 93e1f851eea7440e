/*
 * A flight power-up. When activated, it spawns an effect and, for Duration seconds, applies custom
 * gravity, jump overrides, a speed multiplier, the super cloth and the flight sound to the motor.
 */
using UnityEngine;

public class FlightPowerUp : PowerUp
{
    public float Duration = 4.0f;
    public float Gravity = -18.0f;
    public float JumpLow = 10.0f;
    public float JumpHigh = 6.0f;
    public float Speed = 1.3f;

    public override void Activate(CustomCharacterMotor motor)
    {    
        App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, motor.transform.position, 1.0f);
        motor.SetCustomGravity(Gravity, Duration);
        motor.SetJumpOverride(JumpLow, JumpHigh, Duration);
        motor.SetSpeed(Speed, Duration);
        motor.EnableSuperCloth(Duration);
        motor.InputJump(false);
        motor.FlightSound(Duration);
    }

    /// <summary>
    /// Always reports that it should be used, without checking the motor.
    /// </summary>
    public override bool ShouldBeUsed(CustomCharacterMotor motor) { return true; }

    public override string GetName() { return "Fly"; }
}
