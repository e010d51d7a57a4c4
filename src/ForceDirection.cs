/// <summary>
/// Three directions, up, right and forward; up is the default.
/// </summary>
public enum ForceDirection
{
    up,right,forward
}
