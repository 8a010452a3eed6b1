using UnityEngine;

/// <summary>
/// 拖拽结果
/// </summary>
public enum DragResults
{
    /// <summary>
    /// Cancel is value 0, the only result OnDrop accepts.
    /// </summary>
    Cancel,//取消
    Compound,//合成
    Delete,//原地消失
    Run,//放入跑道
    ReversePosition,//在盘中交换位置
}
