using UnityEngine;

/// <summary>
/// Numeric values are fixed explicitly, so reordering members does not change them.
/// </summary>
public enum CallBackStatus
{
    //成功
    SUCCEED = 0,
    //失败
    FAILURE = 1
}
