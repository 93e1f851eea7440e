/*
 * A shield power-up. Activating it spawns an effect at the user, shields the motor for Duration
 * seconds (4 by default) and plays a bubble sound.
 */
using UnityEngine;

public class ShieldPowerUp : PowerUp
{
    public float Duration = 4.0f;

    public override void Activate(CustomCharacterMotor motor)
    {
        App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, motor.transform.position, 1.0f);
        motor.SetShield(Duration);
		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.BubbleUp, motor.transform.position);
    }

    public override bool ShouldBeUsed(CustomCharacterMotor motor) { return true; }

    public override string GetName() { return "Shield"; }
}
