/// <summary>
/// State of a daily task, saved as an int. A new task is pending, which is also the state shown as
/// in progress; it moves to Claim when its count is reached, then to Rewarded.
/// </summary>
public enum TaskCurrentState
{
    PendingState = 0,
    ProgressState = PendingState,
    ClaimState = 1,
    RewardedState = 2
}
