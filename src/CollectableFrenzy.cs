using UnityEngine;

public class CollectableFrenzy : CollectableBase 
{
    public float m_Speed = 1.3f;
    public float m_EffectTime = 5.0f;
    /// <summary>
    /// Speed boost plus frenzy for the same time.
    /// </summary>
    protected override void ActionEnter(GameObject player)
    {
        string id = App.m_Instance.Get<DialogCharacterSelection>().GetCurrentCharacterID();
        // The level bonus is added to a local copy, so a reused object keeps its base time.
        float effectTime = m_EffectTime + App.m_Instance.Get<Defaults>().GetCurrentLevelDuration(id, PowerUps.Frenzy);

        App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.ShieldPowerUp, player.transform.position);
        App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, transform.position,1.0f);
        player.GetComponent<CustomCharacterMotor>().SetSpeed(m_Speed, effectTime);
        player.GetComponent<CustomCharacterMotor>().SetFrenzy(true, effectTime);
    }
}
