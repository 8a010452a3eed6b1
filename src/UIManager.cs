/*
 * Lazily created singleton that manages UI panels loaded from Resources under the scene's
 * "Canvas". panelDict caches panel instances by resource path, and panelStack holds their display
 * order. PushPanel pauses the current top and shows the requested panel, calling OnEnter on first
 * load or OnResume when it was hidden, then pushes it. PopPanel exits the top panel, optionally
 * destroys it and drops it from the cache, then resumes the panel beneath. TouchBlankOrEsc reads
 * only the current frame's input. Log spawns a floating message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class UIManager 
{
    #region  单例   
    /// <summary>
    /// A plain class rather than a MonoBehaviour, created on the first read of Instance.
    /// </summary>
    private static UIManager instance;
    /// <summary>
    /// 单例模式，不在的话靠申请
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            //这个地方用懒汉的方式进行声明
            if (instance == null)
            {
                instance = new UIManager();
            }
            return instance;
        }
    }
    #endregion

    private Transform canvasTransform;
    /// <summary>
    /// Filled in on the first read of CanvasTransform.
    /// </summary>
    public Canvas canvas;

    public Transform CanvasTransform
    {
        get
        {
            // First access finds the Canvas.
            if (canvasTransform == null)
            {
                // Requires an active scene object named exactly "Canvas" that has a Canvas
                // component.
                canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
                canvasTransform = canvas.transform;
                Init();
            }
            return canvasTransform;
        }
    }

    //存储全部界面的字典
    private Dictionary<string, UIBase> panelDict = new Dictionary<string, UIBase>();
    //存储打开过的界面
    private Stack<UIBase> panelStack = new Stack<UIBase>();

    /// <summary>
    /// 加载面板的方法
    /// </summary>
    /// <param name="panelPath">面板路径</param>
    /// <returns></returns>
    private UIBase GetPanel(string panelPath)
    {
        //初始化默认值
        UIBase tempPanel;
        // A missing key leaves tempPanel null. A destroyed panel also compares equal to null, so
        // it is reloaded from Resources.
        panelDict.TryGetValue(panelPath, out tempPanel);
        if (tempPanel == null)
        {
            //打开面板
            GameObject panelObject = GameObject.Instantiate(Resources.Load(panelPath)) as GameObject;
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position.
            panelObject.transform.SetParent(CanvasTransform, false);//参数，是否保存身份不变

            // The prefab root must carry a UIBase, or a null is cached and returned.
            UIBase panelBase = panelObject.GetComponent<UIBase>();
            //存储已经打开的面板，替换已销毁的旧面板
            panelDict[panelPath] = panelBase;
            return panelBase;
        }
        return tempPanel;
    }
    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        if (panelDict == null)
        {
            panelDict = new Dictionary<string, UIBase>();
        }
        if (panelStack == null)
        {
            panelStack = new Stack<UIBase>();
        }
    }

    /// <summary>
    /// 获取页面功能
    /// </summary>
    /// <param name="panelPath"></param>
    public void PushPanel(string panelPath)
    {
        //界面是否还未加载
        bool isNew = TryGetUIBase(panelPath) == null;
        //界面是否已加载但被隐藏
        bool isHidden = !isNew && !TryGetUIBase(panelPath).gameObject.activeSelf;
        // An already visible panel is not pushed again; pushing an open panel twice leaves the
        // stack unchanged.
        if (isNew || isHidden)
        {
            //入栈之前，判断栈里面是否有数据
            if (panelStack.Count > 0)
            {
                UIBase topPanel = panelStack.Peek();
                topPanel.OnPause();
            }
            UIBase panel = GetPanel(panelPath);
            // A freshly instantiated panel has already run Awake, so OnEnter can rely on
            // canvasGroup.
            if (isNew)
                panel.OnEnter();
            else if (isHidden)
                panel.OnResume();
            panelStack.Push(panel);
        }
    }

    /// <summary>
    /// 获取Panel
    /// </summary>
    /// <param name="panelPath"></param>
    /// <returns></returns>
    public UIBase TryGetUIBase(string panelPath)
    {
        UIBase tempPanelBase;
        panelDict.TryGetValue(panelPath, out tempPanelBase);
        if (tempPanelBase == null)
        {
            return null;
        }
        return tempPanelBase;
    }

    /// <summary>
    /// 返回Panel
    /// </summary>
    /// <returns></returns>
    public UIBase TryGetTopUIBase()
    {
        if (panelStack.Count > 0)
        {
            return panelStack.Peek();
        }
        return null;
    }

    /// <summary>
    /// 移除最顶层页面
    /// </summary>
    /// <param name="isDestroy">是不是删除界面</param>
    public void PopPanel(bool isDestroy = false)
    {
        if (panelStack.Count <= 0) return;
        //关闭栈顶界面
        UIBase topPanel = panelStack.Pop();
        // isDestroy true drops the panel from the dictionary and destroys it; false keeps it cached for
        // reuse.
        if (isDestroy)
            RemovePanelDict(topPanel);
        // OnExit runs before the Destroy call, so a panel's exit hook still sees its own
        // GameObject.
        topPanel.OnExit();
        if(isDestroy)  GameObject.Destroy(topPanel.gameObject);

        // If the popped panel was the only one, there is nothing left to resume.
        if (panelStack.Count <= 0) return;
        UIBase topPanel2 = panelStack.Peek();
        topPanel2.OnResume();
    }

    //移除字典里面的页面方法
    private void RemovePanelDict(UIBase topPanel)
    {
        // Finds the key by value; a panel with no entry has nothing to remove.
        string panelName = panelDict.FirstOrDefault(q => q.Value == topPanel).Key;
        // When no entry holds this panel, FirstOrDefault yields a default pair whose Key is null.
        if (panelName != null)
            panelDict.Remove(panelName);
    }
    /// <summary>
    /// 是否点击空格
    /// </summary>
    /// <param name="isDestroy">是不是删除界面</param>
    /// <param name="dele">运行委托</param>
    public void TouchBlankOrEsc(bool isDestroy = false, Action dele = null)
    {
        // Fires on a left mouse press or when the first touch begins.
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            // Touches are tested by fingerId; the mouse uses the default pointer.
            bool overUI = Input.touchCount > 0
                ? EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)
                : EventSystem.current.IsPointerOverGameObject();
            if (!overUI)
            {
                PopPanel(isDestroy);
                if (dele != null)
                    dele();
            }
        }
        // Escape acts on key release, so one frame can pop twice if a blank tap and the Escape
        // release coincide.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            PopPanel(isDestroy);
            if (dele != null)
                dele();
        }
    }

    /// <summary>
    /// 打印信息文本
    /// </summary>
    /// <param name="str">文字内容</param>
    /// <param name="vector">默认原坐标</param>
    /// <param name="tc">结束后委托</param>
    public void Log(string str, Vector2? vector = null, TweenCallback tc = null)
    {
        // The prefab's first child must hold the Text that receives the message.
        Transform transform = GameObject.Instantiate(Resources.Load<Transform>(PrefabPath.UI_LogText));
        transform.SetParent(CanvasTransform, false);
        transform.GetChild(0).GetComponent<Text>().text = str;
        // A null position keeps the prefab's own anchored position.
        transform.GetComponent<RectTransform>().anchoredPosition = vector != null ? vector.Value : transform.GetComponent<RectTransform>().anchoredPosition;
        // LogText floats the popup upward, destroys it when done and then calls tc.
        transform.gameObject.AddComponent<LogText>().Log(tc);
    }
}
