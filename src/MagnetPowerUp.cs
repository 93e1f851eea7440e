/*
 * A magnet power-up. The user gets a short speed boost and the magnet effect. Every other player
 * within Distance who is not unhittable is pulled toward the user for Duration, slowed and given
 * an ouch sound. The magnet sound plays at the user's position at the end.
 */
using UnityEngine;

public class MagnetPowerUp : PowerUp
{
    public float Duration = 0.75f;
    public float EffectDuration = 1.5f;
    public float Strength = 20.0f;
    public float Distance = 15.0f;
    public float SlowdownSpeed = 0.5f;
    public float SlowdownDuration = 0.75f;
    public float Speed = 1.2f;
    public float SpeedDuration = 1.0f;

    public override void Activate(CustomCharacterMotor motor)
    {
        motor.SetSpeed(Speed, SpeedDuration);
        motor.EnableMagnetEffect(EffectDuration);

		Prefabs prefabs = App.m_Instance.Get<Prefabs>();
		for (int i = 0; i < prefabs.GetMaxPlayers(); ++i)
		{
			GameObject player = prefabs.GetPlayer(i);
			// Empty player slots are skipped.
			if (player != null)
			{
	            if (player != motor.gameObject)
	            {
	                Vector3 diff = player.transform.position - motor.transform.position;
	                float dist = diff.magnitude;

	                if (dist < Distance)
	                {
	                    CustomCharacterMotor otherMotor = player.GetComponent<CustomCharacterMotor>();
	                    if (!otherMotor.IsUnhittable())
	                    {
                            App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, player.transform.position, 1.0f);

	                        // The force points from the target back toward the user and would
	                        // close the gap within Duration; 10 units at 0.75 seconds gives 13.3.
	                        // With the defaults, dist < 15 keeps the force below the cap of 20, so
	                        // the cap only applies if Distance, Duration or Strength change.
	                        Vector3 force = -diff / Duration;
	                        if (force.magnitude > Strength)
	                        {
	                            force = force.normalized * Strength;
	                        }
	                        otherMotor.Pull(force, Duration);
	                        
	                        // The slowdown covers the pull plus SlowdownDuration after it, which
	                        // is 1.5 seconds with the defaults.
	                        otherMotor.SetTempSpeed(SlowdownSpeed, SlowdownDuration + Duration);
							App.m_Instance.Get<Sounds>().PlayOuch(player);
	                    }
	                }
	            }
			}
        }

		App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.Magnet, motor.transform.position);
    }

    public override bool ShouldBeUsed(CustomCharacterMotor motor) { return true; }

    public override string GetName() { return "Magnet"; }
}
