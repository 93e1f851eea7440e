/*
 * A speed power-up. Activating it spawns an effect, sets the motor's speed multiplier to 1.55 for
 * 2 seconds by default, and plays a speed-up sound.
 */
using UnityEngine;

public class SpeedPowerUp : PowerUp
{
    public float Speed = 1.55f;
    public float Duration = 2.0f;

    public override void Activate(CustomCharacterMotor motor)
    {
        App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, motor.transform.position, 1.0f);
        motor.SetSpeed(Speed, Duration);
		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.SpeedUp, motor.transform.position);
    }

    public override bool ShouldBeUsed(CustomCharacterMotor motor) { return true; }

    public override string GetName() { return "Speed"; }
}
