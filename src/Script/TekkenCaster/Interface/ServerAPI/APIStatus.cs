/// <summary>
/// Seven kinds of result a server API call can report, Success through TimeOut.
/// </summary>
public enum APIStatus
{
    Success,
    Fail,
    LoginFail,
    TechError,
    TokenUpdate,
    Abnormal,
    TimeOut
}
