/*
 * Drives the money, income, level and quick-buy UI from GameManage events: Start subscribes four
 * handlers and OnDestroy removes the same four. Money and income arrive as BigNumber values and
 * are formatted by GameManage.MoneyString. Level and experience are kept in PlayerPrefs:
 * LeveOnUpEvent adds experience, raises the level once its GetLevelExps threshold is reached, then
 * calls UpLeve to unlock the reward panel, runways and the store image. The quick-buy handlers
 * price and buy panel 1 through GameManage.
 */
using DG.Tweening;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.UI;
public class EventMoneyText:MonoBehaviour
{
    public Text[] SumMeneyText;//所有钱数量文本组
    public Text TimeMeneyText;//平均收益表
    public Text LeveText;//玩家等级
    public Image ExpImage;//经验条
    public int Leve;//当前等级
    public Text QuickBuyText;//抢购价格
    public Image QuickBuyImage;//抢购产品图标
    public int HightLevePanel;//抢购面板
    public GameObject StartPane;


  
    void Start()
    {
        // Each subscription is matched by one in OnDestroy, so the singleton's events stop calling
        // into this object after it is destroyed.
        GameManage.Instance.GMMoney += NowMoney;
        GameManage.Instance.GMAverageRevenue += AverageRevenue;
        GameManage.Instance.PlayerLeve += LeveOnUpEvent;
        GameManage.Instance.QuickCompound += QuickCompounds;
    }
    private void OnDestroy()
    {
        GameManage.Instance.GMMoney -= NowMoney;
        GameManage.Instance.GMAverageRevenue -= AverageRevenue;
        GameManage.Instance.PlayerLeve -= LeveOnUpEvent;
        GameManage.Instance.QuickCompound -= QuickCompounds;
    }
    //更新文本
    private void NowMoney(BigNumber num)
    {
        // Every text in the group gets the same formatted total.
        for (int i = 0; i < SumMeneyText.Length; i++)
        {
            SumMeneyText[i].text = GameManage.Instance.MoneyString(num);
        }
    }
   
    //平均收益文本
    private void AverageRevenue(BigNumber num)
    {  
        // An empty formatted string is shown as 0, so the label reads 0/s and not just /s.
        TimeMeneyText.text = (GameManage.Instance.MoneyString(num) == string.Empty ? "0" : GameManage.Instance.MoneyString(num))+ "/s";
    }

    //玩家等级提升
    private bool LeveOnUpEvent(int exp)
    { 
        bool islevesup = false;
        // Defaults are written before any read, so a first run starts at level 1 with 0
        // experience.
        if (!PlayerPrefs.HasKey("Game_Experience"))
            PlayerPrefs.SetInt("Game_Experience",0);
        if (!PlayerPrefs.HasKey("Game_Level"))
            PlayerPrefs.SetInt("Game_Level",1);
        PlayerPrefs.SetInt("Game_Experience", PlayerPrefs.GetInt("Game_Experience") + exp);
        Leve = PlayerPrefs.GetInt("Game_Level");
        // At most one level is gained per call, and experience resets to 0, so any surplus is
        // dropped; the return value tells the caller whether a level-up happened.
        if (PlayerPrefs.GetInt("Game_Experience") >= GetLevelExps(Leve))
        {
            Leve++;
            PlayerPrefs.SetInt("Game_Level", Leve);
            PlayerPrefs.SetInt("Game_Experience", 0);
            UpLeve();
            islevesup = true;
        }
        LeveText.text = Leve.ToString();
        // The fill is progress toward the current level's threshold, e.g. 3 experience at level 2
        // gives 3/6 = 0.5.
        ExpImage.fillAmount = (float)PlayerPrefs.GetInt("Game_Experience") / GetLevelExps(Leve);
        return islevesup;
    }

    //获取目前已经达到的等级所获取的总经验值
    public static int GetNowAllExp(int leve)
    {
        int sumExp = 0;
        // Sums the thresholds of levels 1 through leve, e.g. leve 3 gives 4 + 6 + 8 = 18.
        for(int i= 1; i <= leve; i++)
        {
            sumExp += GetLevelExps(i);
        }
        return sumExp; 
    }
    //获取每个等级所需经验值
    public static int GetLevelExps(int level)
    {
        // The threshold starts at 4 and grows by expno per level, and expno rises by one after
        // every three steps, so levels 1 to 5 need 4, 6, 8, 10 and 13.
        int sumExp = 4;
        int expno = 2;
        int index = 1;
        if (level > 1)
        {
            for (int i = 1; i < level; i++)
            {
                sumExp += expno;
                index++;
                if (index>3)
                {
                    index = 1;
                    expno++;
                }
            }
        }
        return sumExp;
    }

    //等级提升解锁
    public void UpLeve()
    {
        Debug.Log("等级提升给予奖励");
        //拿到对应的边界
        int Levelmax =  PlayerPrefs.GetInt("Game_Level")>11?10: PlayerPrefs.GetInt("Game_Level");
        Debug.Log(Levelmax+" "+Leve);
        if(Leve>=6)
            GameManage.Instance.Store.sprite = GameManage.Instance.StoreImage[1];
        if (Leve<12)
            GameManage.Instance.Award.SetActive(true);
        if (Leve <= 10)
        {
            // Runway starts are indexed from 0, so level 2 activates entry 1; past level 10 none
            // is activated.
            GameManage.Instance.TheStartingPointOfRunwayList[Leve - 1].gameObject.SetActive(true);
            GameManage.Instance.RunIngPanelNumText.text = GameManage.Instance.RunIngPanelNum.ToString()+"/"+Levelmax.ToString();
        }
        GameManage.Instance.UnlockAirplane(-1);
        
    }


    //等级提升 解锁奖励处理
    public void Award()
    {
        AudioManage.Instance.Play(5);
        GameManage.Instance.Award.SetActive(false);
    }

    //商店---抢购面板
    public void QuickCompounds()
    {
        if (!PlayerPrefs.HasKey("Plane_1"))
            PlayerPrefs.SetString("Plane_1","1");
        HightLevePanel = 1;
        var num = GameManage.Instance.GetPanelBigNumner(HightLevePanel, true);
        QuickBuyText.text = GameManage.Instance.MoneyString(num);
        // The price background turns grey when ThanTheSize returns false for the price, and white
        // otherwise.
        if (!GameManage.Instance.ThanTheSize(num))
            QuickBuyText.transform.parent.GetComponent<Image>().color = new Color(0.35f, 0.35f, 0.35f, 1);
        else 
            QuickBuyText.transform.parent.GetComponent<Image>().color =   Color.white;
    }

    //商店---抢购
    public void  OnclickQuick()
    {
        AudioManage.Instance.Play(1);
        string code = GameManage.Instance.PanelBuyGridOnClick(HightLevePanel);
        // A result without a space becomes the new price text; a result containing a space is
        // passed to UIManager.Log.
        if (!code.Contains(" "))
            QuickBuyText.text = code;
        else
            UIManager.Instance.Log(code);
    }

    //开始游戏窗口
    public void StartPaneClick()
    {
        AudioManage.Instance.Play(0);
        StartPane.SetActive(false);
    }
}
