/*
 * Keeps a fixed set of coin children so a reused group can be rebuilt in place. The first Init
 * call finds no recorded coins, so it gathers the CollectableCoin on each direct child and
 * remembers each local position. Later calls put a freshly spawned coin prefab, at the remembered
 * position, into any slot whose coin is null or no longer parented here. Every call then runs Init
 * on each coin, and AllCoinsCollected combines their m_Collected flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinGroupHolder : GenerationObject
{
    /// <summary>
    /// Parallel to m_CoinPositions: index i of both lists describes the same coin slot.
    /// </summary>
    List<CollectableCoin> m_Coins = new List<CollectableCoin>();

    List<Vector3> m_CoinPositions = new List<Vector3>();

    public override void Init()
    {
        if (m_Coins.Count != 0)
        {
            for (int i = 0; i < m_CoinPositions.Count; i++)
            {
                // A slot is refilled when its coin was destroyed or now sits under another parent.
                if (m_Coins[i] == null || m_Coins[i].transform.parent != transform)
                {
                    GameObject vCoin = App.m_Instance.Get<Prefabs>().m_CoinPrefab.Spawn();
                    vCoin.transform.SetParent(transform);
                    vCoin.transform.localPosition = m_CoinPositions[i];
                    m_Coins[i] = vCoin.GetComponent<CollectableCoin>();
                }
            }
        }
        else
        {
            foreach (Transform vChild in transform)
            {
                m_Coins.Add(vChild.GetComponent<CollectableCoin>());
            }

            for (int i = 0; i < m_Coins.Count; i++)
            {
                m_CoinPositions.Add(m_Coins[i].transform.localPosition);
            }
        }

        for (int i = 0; i < m_Coins.Count; i++)
        {
            m_Coins[i].Init();
        }
    }

    public bool AllCoinsCollected()
    {
        bool result = true;

        for (int i = 0; i < m_Coins.Count; i++)
        {
            // With an empty list the loop never runs and the result stays true.
            result &= m_Coins[i].m_Collected;
        }

        return result;
    }

}
