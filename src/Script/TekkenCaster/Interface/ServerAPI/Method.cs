/// <summary>
/// The three HTTP methods a server API call can use: GET, POST, PUT.
/// </summary>
public enum Method
{
    GET,
    POST,
    PUT
}
