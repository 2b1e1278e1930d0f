/// <summary>
/// The two device platforms the code tells apart: Android and Ios.
/// </summary>
public enum Device
{
    Android,
    Ios
}
