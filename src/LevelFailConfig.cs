/*
 * Level fail settings, of which the continue priority and continue price are read.
 */
using UnityEngine;

public class LevelFailConfig
{
    public string id;
    public string ContinuePriority;
    public int ContinuePrice;
    public int ContinueMultiplier;
}
