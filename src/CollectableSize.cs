/*
 * A size power-up pickup. On touch it plays a sound, spawns an effect and has the player's motor
 * change size for the base time plus the current character's Size level duration.
 */
using UnityEngine;

public class CollectableSize : CollectableBase 
{
    public float m_SizeMultiplier = 2.0f;
    public float m_EffectTime = 5.0f;
    protected override void ActionEnter(GameObject player)
    {
        App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.DoubleSizePowerUp, player.transform.position);
        string id = App.m_Instance.Get<DialogCharacterSelection>().GetCurrentCharacterID();
        float effectTime = m_EffectTime + App.m_Instance.Get<Defaults>().GetCurrentLevelDuration(id, PowerUps.Size);

        App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, transform.position,1.0f);
		// The motor gets the multiplier minus 0.5, so the default of 2.0 is passed as 1.5.
		player.GetComponent<CustomCharacterMotor>().SetSize(m_SizeMultiplier - 0.5f, effectTime);
    }
}
