/*
 * Configured item with a main cost and an alternative cost, looked up by id.
 */
using UnityEngine;

public class ItemConfigItem
{
    public string id;
    public string name;
    public Currency costs;
    public Currency alternativeCosts;
}
