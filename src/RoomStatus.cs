/// <summary>
/// None is 0, the default; New follows at 1.
/// </summary>
public enum RoomStatus
{
    None,
    New,
    Waiting,
    InProgress,
    Closed,
    HoleCompleted
}
