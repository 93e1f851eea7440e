/// <summary>
/// Action a daily task counts. Names equal the daily-task config ids; values are saved as ints.
/// </summary>
public enum TaskAction
{
    PlayEndlessLevel,
    TravelInEndlessLevel,
    CollectBox,
    Fall,
    CollectCoins,
    JumpOnMonster,
    EarnStar
}
