/*
 * Pulls coins that enter this trigger toward the object it sits on and credits them to the player
 * at once. Each coin gets a fresh MoveTowardsTransform aimed at the magnet. On arrival a collect
 * sound plays, the coin is sent toward the HUD coin panel and set to recycle, and the HUD coin
 * counter blinks. A coin already marked collected is still pulled but not counted again.
 */
using UnityEngine;

public class Magnet : MonoBehaviour
{
    void OnTriggerEnter(Collider c)
    {
        if (enabled)
        {
            if (c.CompareTag("Coin"))
            {
                if (c.GetComponent<MoveTowardsTransform>())
                {
                    // Any earlier mover is destroyed so only the new one steers the coin toward
                    // this magnet.
                    Destroy(c.GetComponent<MoveTowardsTransform>());
                }

                MoveTowardsTransform mover = c.gameObject.AddComponent<MoveTowardsTransform>();
                mover.SetTarget(gameObject.transform);

                mover.SetEndDelegate(delegate ()
                {
                    ApplyEndDelegate(c.gameObject);
                    App.m_Instance.Get<HUD>().BlinkCoins();
                });

                if (!c.GetComponent<CollectableCoin>().m_Collected)
                {
                    CustomCharacterMotor motor = GetComponentInParent<CustomCharacterMotor>();
                    var multiplier = motor.m_CoinMultiplier;
                    // The credit scales with the player's multiplier, e.g. 3 coins for one pickup
                    // at multiplier 3; setting m_Collected then blocks a second credit.
                    motor.AddCoins(1 * multiplier);
                    c.GetComponent<CollectableCoin>().m_Collected = true;
                }
            }
        }
    }

    private void ApplyEndDelegate(GameObject g)
    {
        App.m_Instance.Get<Sounds>().PlayCollect(g);
        MoveTowardsGUI vGUITowards = g.AddComponent<MoveTowardsGUI>();

        vGUITowards.SetTarget(App.m_Instance.Get<HUD>().GetCoinProgressPanel());
        vGUITowards.SetSpeed(50f);
        vGUITowards.SetRecycle(true);
    }
}
