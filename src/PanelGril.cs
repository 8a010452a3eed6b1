/*
 * Drives one shop entry for a plane level. Datas sets the level, icon and unlock hint, then
 * refreshes through JudgeUnlockObj. That method is also subscribed to GameManage.QuickCompound
 * while the entry is enabled. A level counts as unlocked once the highest owned level minus 4 is
 * at least Level. After that, the price replaces the hint and the button sprites reflect
 * affordability through IsBuy. BuyS refuses locked or unaffordable purchases, otherwise it
 * forwards to PanelBuyGridOnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelGril : MonoBehaviour
{
    public Image PanelImage;//图片
    public Image Coin;//Button2
    public Text PriceText;
    /// <summary>
    /// Indexed as 0/1 for the disabled/enabled buy button and 2/3 for the matching coin icon, so it
    /// needs at least four sprites.
    /// </summary>
    public Sprite[] BuyBtn;
    public Image Buy_L;
    public Image Buy_Btn;
    private int Level;//对应的等级
    private BigNumber GrilBigNumber;//价格
    private bool IsBuy;//是否购买
    /// <summary>
    /// Makes the lock overlay Buy_L hide only once, the first time the level is found unlocked.
    /// </summary>
    private bool JudgeUnlock=true;//判定解锁键是否显示
    private Color color = new Color(38 / 255f, 123 / 255f, 100 / 255f, 1);
    private void OnDisable()
    {
        GameManage.Instance.QuickCompound -= JudgeUnlockObj;
    }
    private void OnEnable()
    {
        GameManage.Instance.QuickCompound += JudgeUnlockObj;
    }
    /// <summary>
    /// 赋值
    /// </summary>
    /// <param name="level">船只序号</param>
    public void Datas(int level)
    {
        Level = level;
        PanelImage.sprite = Resources.Load<Sprite>("RunPlanes/Plane/" + Level.ToString());
        PanelImage.color = Color.white;
        // The unlock level shown is Level + 4, capped at 30; for example, level 28 shows 30 rather
        // than 32.
        PriceText.text = "船" + (Level + 4 >= 30 ? 30 : level + 4).ToString() + "级解锁";
        JudgeUnlockObj();
    }

    public void JudgeUnlockObj()
    {
        IsOnUnlockObj();
        GrilBigNumber = GameManage.Instance.GetPanelBigNumner(Level, true);
        // Unlocked once the highest level reached is at least Level + 4; e.g. highest 10 unlocks Level up
        // to 6.
        if (GameManage.Instance.GetHightLevePanel() - 4 >= Level)
            PriceText.text = GameManage.Instance.MoneyString(GrilBigNumber);
        MoneyIfEnough();
        PanelImage.SetNativeSize();
    }

    /// <summary>
    /// 购买函数
    /// </summary>
    public void BuyS()
    {
        if (GameManage.Instance.GetHightLevePanel() - 4 < Level)
        {
            UIManager.Instance.Log("未解锁");
            return;
        }
        if (!IsBuy)
        {
            AudioManage.Instance.Play(0, 0);
            UIManager.Instance.Log("金币不够");
            return;
        }
        string str = GameManage.Instance.PanelBuyGridOnClick(Level);
        // A reply without a space is taken as the new price text; any reply containing a space is
        // shown as a message.
        if (!str.Contains(" "))
        {
            PriceText.text = str;
            AudioManage.Instance.Play(1);
        }
        else
        {
            UIManager.Instance.Log(str);
            AudioManage.Instance.Play(0);
        }
    }

    //检查解锁键是否显示
    private void IsOnUnlockObj()
    {
        if (JudgeUnlock && GameManage.Instance.GetHightLevePanel() - 4 >= Level)
        {
            Buy_L.gameObject.SetActive(false);
            JudgeUnlock = false;
        }
    }

    //检查钱是否足够
    private void MoneyIfEnough()
    {
        // If the entry is affordable but still locked, it returns without touching the sprites or
        // IsBuy, so they keep their previous state.
        if (GameManage.Instance.ThanTheSize(GrilBigNumber))
        {
            if (GameManage.Instance.GetHightLevePanel() - 4 >= Level)
            {
                Buy_Btn.sprite = BuyBtn[1];
                Coin.sprite = BuyBtn[3];
                PriceText.color = color;
                IsBuy = true;
            }
            return;
        }
        Buy_Btn.sprite = BuyBtn[0];
        Coin.sprite = BuyBtn[2];
        PriceText.color = new Color(102 / 255f, 102 / 255f, 102 / 255f, 1);
        IsBuy = false;
    }
}
