/// <summary>
/// When a daily task is checked for its reward: on the dialog's checks, or on every trigger.
/// </summary>
public enum TaskCheckType
{
    FinishCheck,
    InstantCheck
}
