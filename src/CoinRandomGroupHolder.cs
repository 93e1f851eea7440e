/*
 * Holds several alternative coin layouts as direct children and shows one of them per Init.
 * InitVariations records the layout transforms once. The first Init call then gathers the coins
 * under every layout, with each coin's local position and parent. Later calls respawn any slot
 * whose coin is null or has left its recorded parent. All coins are then re-initialised and
 * switched on, and ActivateRandom enables one layout picked at random and disables the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinRandomGroupHolder : GenerationObject
{
    /// <summary>
    /// Parallel to m_Coins: the layout each coin sat under when first gathered, so a respawned coin
    /// returns to the same layout.
    /// </summary>
    private List<Transform> m_Parents = new List<Transform>();

    List<Transform> m_Variations = new List<Transform>();

    List<CollectableCoin> m_Coins = new List<CollectableCoin>();
    List<Vector3> m_CoinPositions = new List<Vector3>();

    public override void Init()
    {
        // Must run before ActivateRandom so m_Variations is filled; after the first call it
        // returns at once.
        InitVariations();

        if (m_Coins.Count != 0)
        {
            for (int i = 0; i < m_CoinPositions.Count; i++)
            {
                if (m_Coins[i] == null || m_Coins[i].transform.parent != m_Parents[i])
                {
                    GameObject vCoin = App.m_Instance.Get<Prefabs>().m_CoinPrefab.Spawn();
                    vCoin.transform.SetParent(m_Parents[i]);
                    vCoin.transform.localPosition = m_CoinPositions[i];
                    m_Coins[i] = vCoin.GetComponent<CollectableCoin>();
                }
            }
        }
        else
        {
            foreach (Transform vVariation in transform)
            {
                foreach (Transform vChild in vVariation)
                {
                    m_Coins.Add(vChild.GetComponent<CollectableCoin>());
                }
            }

            for (int i = 0; i < m_Coins.Count; i++)
            {
                m_CoinPositions.Add(m_Coins[i].transform.localPosition);
                m_Parents.Add(m_Coins[i].transform.parent);
            }
        }

        for (int i = 0; i < m_Coins.Count; i++)
        {
            m_Coins[i].Init();
            // Each coin is switched on, and the active state of its layout, set next, decides
            // whether it is shown.
            m_Coins[i].gameObject.SetActive(true);
        }


        ActivateRandom();
    }

    void ActivateRandom()
    {
        int vLen = m_Variations.Count;

        // The integer Range excludes the upper bound, so with 3 layouts vSelected is 0, 1 or 2.
        int vSelected = UnityEngine.Random.Range(0, vLen);

        for (int i = 0; i < vLen; i++)
        {
            m_Variations[i].gameObject.SetActive(vSelected == i);
        }
    }

    void InitVariations()
    {
        if (m_Variations.Count != 0) return;

        foreach (Transform t in transform)
        {
            m_Variations.Add(t);
        }
    }
}
