using UnityEngine;

public class CollectableMultiplier : CollectableBase 
{
    public int m_Multiplier = 2;
    public float m_EffectTime = 15.0f;
    /// <summary>
    /// Multiplies coins for 15 seconds plus the level bonus.
    /// </summary>
    protected override void ActionEnter(GameObject player)
    {
        App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.DoubleCoinCollectPowerup, player.transform.position);
        string id = App.m_Instance.Get<DialogCharacterSelection>().GetCurrentCharacterID();
        // Added to a local copy, so repeated pickups of one object keep the same length.
        float effectTime = m_EffectTime + App.m_Instance.Get<Defaults>().GetCurrentLevelDuration(id, PowerUps.Multiplier);

        App.m_Instance.Get<Prefabs>().SpawnEffect(PrefabEffect.Default, transform.position, 1.0f);
        player.GetComponent<CustomCharacterMotor>().SetMultiplier(m_Multiplier, effectTime);
    }
}
