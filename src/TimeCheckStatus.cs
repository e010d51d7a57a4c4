/// <summary>
/// Carries the outcome of a time check as a flag, message and ErrorType that are read-only from
/// outside. The two subclasses fix the flag, and success always means an empty message and
/// ErrorType.None.
/// </summary>
public class TimeCheckStatus
{
    public TimeCheckStatus(bool status, string message, ErrorType errorType)
    {
        Status = status;
        Message = message;
        this.ErrorType = errorType;
    }

    public bool Status { get; private set; }
    public string Message { get; private set; }
    public ErrorType ErrorType { get; private set; }
}

public class TimeCheckSuccess : TimeCheckStatus
{
    public TimeCheckSuccess()
        : base(true, string.Empty, global::ErrorType.None)
    {
    }
}

public class TimeCheckError : TimeCheckStatus
{
    /// <summary>
    /// Without a message, a failure reports the generic text and is classed as NoConnection.
    /// </summary>
    public TimeCheckError()
        : base(false, "Unknown error", global::ErrorType.NoConnection)
    {
    }

    public TimeCheckError(string message)
        : base(false, message, global::ErrorType.NoConnection)
    {
    }

    public TimeCheckError(string message, ErrorType errorType)
     : base(false, message, errorType)
    {
    }
}
