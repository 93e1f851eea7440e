/*
 * A speed power-up pickup. On touch it plays the pick-up sound, spawns an effect and sets the
 * player's speed multiplier for m_EffectTime plus the selected character's Speed level duration,
 * which is worked out afresh on each pickup.
 */
using UnityEngine;

public class CollectableSpeed : CollectableBase 
{
	public float m_SpeedMultiplier = 2.0f;
	public float m_EffectTime = 5.0f;
	protected override void ActionEnter(GameObject player)
	{
        App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.PlayerPickUp, player.transform.position);
        string id = App.m_Instance.Get<DialogCharacterSelection>().GetCurrentCharacterID();
        // Each pickup adds the level bonus to the base time, not to the field.
        float effectTime = m_EffectTime + App.m_Instance.Get<Defaults>().GetCurrentLevelDuration(id, PowerUps.Speed);
      
        App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, transform.position, 1.0f);
		// The multiplier is passed through unchanged, with no offset like the size pickup's.
		player.GetComponent<CustomCharacterMotor>().SetSpeed(m_SpeedMultiplier, effectTime);
	}
}
