using UnityEngine;

public class CollectableMagnet : CollectableBase 
{
    public float m_ColliderSize = 9.0f;
    public float m_EffectTime = 5.0f;
    /// <summary>
    /// Widens the player's magnet collider for the effect time.
    /// </summary>
    protected override void ActionEnter(GameObject player)
    {
        App.m_Instance.Get<Sounds>().PlaySoundAt(SoundClips.MagnetPowerUp, player.transform.position);
        string id = App.m_Instance.Get<DialogCharacterSelection>().GetCurrentCharacterID();
        // Added to a local copy, so the bonus does not pile up if this object is picked up again.
        float effectTime = m_EffectTime + App.m_Instance.Get<Defaults>().GetCurrentLevelDuration(id, PowerUps.Magnet);

        App.m_Instance.Get<Prefabs>().SpawnEffect( PrefabEffect.Default, transform.position,1.0f);
        player.GetComponent<CustomCharacterMotor>().SetMagnetSize(m_ColliderSize, effectTime);
    }
}
