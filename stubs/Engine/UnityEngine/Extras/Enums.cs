// Stand-in for UnityEngine's small enums: SystemLanguage, RuntimePlatform, HideFlags, SendMessageOptions, Space.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's languages are declared here.
    /// </summary>
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        Android = 11
    }

    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
