/// <summary>
/// Error kinds, with None as the default zero value.
/// </summary>
public enum ErrorType
{
    None,
    NoConnection,
    InvalidConversion,
    DateTimeOutOfSync
}
