/*
 * Saved item record: config id, owned quantity, and whether the item is in use.
 */
using UnityEngine;

public class ItemStateItems
{
    public string itemConfigId;
    public int quantity;
    public bool inUse;
}
