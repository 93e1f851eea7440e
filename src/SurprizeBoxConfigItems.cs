/*
 * One surprise box outcome: its id, the amount granted and its probability value.
 */
using UnityEngine;

public class SurprizeBoxConfigItems
{
    public string id;
    public int Count;
    public int Probability;
}
