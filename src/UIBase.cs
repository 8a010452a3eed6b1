using UnityEngine;

/// <summary>
/// 所有的UI父类
/// </summary>
public class UIBase :MonoBehaviour
{
    protected CanvasGroup canvasGroup;

    /// <summary>
    /// 在初始化界面的时候调用
    /// </summary>
    public virtual void Awake()
    {
        // Cached for subclasses; null if the panel prefab has no CanvasGroup.
        canvasGroup = this.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// 界面压栈进入，界面显示
    /// </summary>
    public virtual void OnEnter()
    {


    }

    /// <summary>
    /// 界面暂停，界面不会退出但是会隐藏
    /// </summary>
    public virtual void OnPause()
    {
        // Hiding deactivates the object, and PushPanel treats an inactive panel as hidden and
        // resumes it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 界面继续执行，界面继续显示
    /// </summary>
    public virtual void OnResume()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 界面退出不压栈，界面消失
    /// </summary>
    public virtual void OnExit()
    {
        gameObject.SetActive(false);
    }
}
