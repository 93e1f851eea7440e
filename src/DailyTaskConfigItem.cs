/*
 * One daily task definition: an id matched against a TaskAction name, a reward and a trigger
 * count.
 */
using UnityEngine;

public class DailyTaskConfigItem
{
    public string id;
    public string name;
    public Currency reward;
    public int triggercount;
}
