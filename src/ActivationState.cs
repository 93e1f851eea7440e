/// <summary>
/// How ActivateByDifficulty treats its object: Showing keeps it from its level up, Recycling keeps
/// it only below its level.
/// </summary>
public enum ActivationState
{
    Showing,
    Recycling
}
