/*
 * Holds the layout settings asset: a base resolution (default 1080 by 1920) and the active
 * device's bar heights, which the scalers add together to inset panels at the top and bottom.
 */
using UnityEngine;
using System;

/*裝置設定*/
[Serializable]
public class DeviceConfig
{
    [ReadOnly] // 設備名稱
    public string name;
    [ReadOnly] // 設備類型
    public NavGlobalSettings.DeviceType deviceType;
    [ReadOnly] // 狀態列高度
    public float statusBarHeight;
    public float topBarHeight;
    public float bottomBarHeight;
    [ReadOnly] // 安全偏移高度
    public float bottomOffsetHeight;
}

public class NavGlobalSettings : ScriptableObject
{
    public enum DeviceType
    {
        Android,
        Ios
    }

    public Vector2 BaseResolution = new Vector2(1080, 1920);
    public DeviceConfig ActiveConfig = new DeviceConfig();
}
