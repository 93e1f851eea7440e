/*
 * Holds surprise box entries, each found by its SurprizeBoxContent name.
 */
using UnityEngine;

public class SurprizeBoxConfig
{
    public SurprizeBoxConfigItems[] SurprizeBoxItems;
}
