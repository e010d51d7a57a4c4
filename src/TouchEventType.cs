/// <summary>
/// Touch phases Began, Moved and Ended, plus Unknown.
/// </summary>
public enum TouchEventType
{
    Began,
    Moved,
    Ended,
    Unknown
}
