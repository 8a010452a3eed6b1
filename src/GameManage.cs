/*
 * Keeps the player's gold and pays runway income once per accumulated second: each boat whose
 * RunningPlane is set earns the per-second income of its level. RunPanelDic maps each boat to a
 * PlayerPrefs key holding "level_gridId_runwayFlag", and levels are always read back from that
 * string. Start, Update, purchases and unlocks invoke the GMMoney, GMAverageRevenue, PlayerLeve
 * and QuickCompound delegates so that subscribers can refresh. Sums are computed as BigInteger
 * through ToBig and stored back through ToNumber.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// 游戏管理: money, the boats on the grid, runway income and shop unlocks.
/// </summary>
public class GameManage : MonoBehaviour
{
    public static GameManage Instance;
    public List<Transform> TheStartingPointOfRunwayList;//跑道起点
    public GameObject Appman;//回收站
    public Image Store;//商店按钮
    public Sprite[] StoreImage;//商店按钮图片
    public GameObject Award;//升级奖励窗口
    public Text RunIngPanelNumText;//跑道上船的数量文本
    public int RunIngPanelNum;//跑道上船的数量
    public DragRunWith[] GridList;//格子, id 为下标
    public GameObject PanelPrefab;//船预制体
    public PanelGril[] PanelGrilList;//商店条目

    public Action<BigNumber> GMMoney;//当前金币
    public Action<BigNumber> GMAverageRevenue;//每秒收益
    public Func<int, bool> PlayerLeve;//获得经验
    public Action QuickCompound;//刷新商店和抢购
    public Dictionary<GameObject, string> RunPanelDic = new Dictionary<GameObject, string>();//船 -> 存档键

    /// <summary>
    /// Starts at 1000 gold in every new GameManage; this file never writes it to PlayerPrefs.
    /// </summary>
    private BigNumber money = new BigNumber(1000);//金币
    private int runPanelId;//存档键序号
    /// <summary>
    /// Carries the fraction of a second left over between frames.
    /// </summary>
    private float seconds;//未结算的时间

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        for (int i = 0; i < PanelGrilList.Length; i++)
            PanelGrilList[i].Datas(i + 1);
        PlayerLeve?.Invoke(0);
        GMMoney?.Invoke(money);
        GMAverageRevenue?.Invoke(new BigNumber());
        QuickCompound?.Invoke();
    }

    //每过一秒结算跑道上船的收益
    void Update()
    {
        // deltaTime is added once, then one payout runs per whole second. Starting from 0, a frame
        // of 2.5 s pays twice and keeps 0.5.
        for (seconds += Time.deltaTime; seconds >= 1; seconds--)
        {
            BigInteger income = 0;
            foreach (GameObject panel in RunPanelDic.Keys)
            {
                if (panel.GetComponent<DragMe>().RunningPlane != null)
                    income += ToBig(GetPanelBigNumner(GetPanelLeve(panel), false));
            }
            money = ToNumber(ToBig(money) + income);
            GMMoney?.Invoke(money);
            GMAverageRevenue?.Invoke(ToNumber(income));
            QuickCompound?.Invoke();
        }
    }

    /// <summary>
    /// (1500, 1) means 1500 * 1000^1 = 1,500,000.
    /// </summary>
    private static BigInteger ToBig(BigNumber num) => num.BigNum * BigInteger.Pow(1000, (int)num.Digit);

    //BigNum 保持在 10^15 以下, 整千移入 Digit
    private static BigNumber ToNumber(BigInteger value)
    {
        long digit = 0;
        // 2*10^15 becomes (2*10^12, 1). Each division truncates, so anything below the kept
        // thousands is lost.
        for (; value >= 1000000000000000; digit++)
            value /= 1000;
        return new BigNumber((long)value, digit);
    }

    //金币文本: 950, 1.5K, 1.23K, 2M; 0 为空
    public string MoneyString(BigNumber num)
    {
        BigInteger value = ToBig(num);
        if (value < 1000)
            return value.IsZero ? "" : value.ToString();
        string units = "KMBT";
        int unit = 0;
        BigInteger divisor = 1000;
        // Picks the largest unit the value reaches, with T as the cap. For 1,234,567 the divisor
        // becomes 1,000,000 and the unit M; from 10^15 upward T keeps counting, so 5*10^15 shows
        // 5000T.
        for (; unit < units.Length - 1 && value >= divisor * 1000; unit++)
            divisor *= 1000;
        // Truncates to two decimals instead of rounding: 1,999 gives 199/100 and shows 1.99K.
        // 1,500 shows 1.5K, because "#" drops trailing zeros.
        decimal cut = (decimal)(value * 100 / divisor) / 100;
        return cut.ToString("0.##", CultureInfo.InvariantCulture) + units[unit];
    }

    //金币是否足够
    public bool ThanTheSize(BigNumber num) => ToBig(money) >= ToBig(num);

    //isPrice: 该等级船的价格; 否则每秒收益
    public BigNumber GetPanelBigNumner(int level, bool isPrice)
    {
        // The price is 2^(level-1) * 100 times the number of purchases at that level, counting
        // from 1. A level-2 boat costs 200 at first and 400 after one purchase.
        BigInteger value = BigInteger.Pow(2, level - 1);
        if (!isPrice)
            return ToNumber(value * 5);
        return ToNumber(value * 100 * int.Parse(PlayerPrefs.GetString("Plane_" + level, "1")));
    }

    //船的等级, 取自存档 "等级_格子id_是否在跑道"
    public int GetPanelLeve(GameObject panel) => int.Parse(PlayerPrefs.GetString(RunPanelDic[panel]).Split('_')[0]);

    //购买船, 返回下一次的价格或提示信息
    public string PanelBuyGridOnClick(int level)
    {
        BigNumber price = GetPanelBigNumner(level, true);
        if (!ThanTheSize(price))
            return "金币不足 无法购买";
        // Takes the first empty grid in index order.
        DragRunWith grid = Array.Find(GridList, g => g.OtherDrop == null);
        if (grid == null)
            return "格子已满 无法购买";
        money = ToNumber(ToBig(money) - ToBig(price));
        // Counts this purchase, which raises the next price at this level.
        PlayerPrefs.SetString("Plane_" + level, (int.Parse(PlayerPrefs.GetString("Plane_" + level, "1")) + 1).ToString());
        GameObject panel = Instantiate(PanelPrefab);
        panel.transform.position = grid.transform.position + new Vector3(0, 0.04f, 0);
        panel.GetComponent<Image>().sprite = Resources.Load<Sprite>("RunPlanes/Plane/" + level);
        grid.OtherDrop = panel.GetComponent<DragMe>();
        grid.OtherDrop.DragRunWiths = grid;
        // Keys run RunPanel_0, RunPanel_1 and onward, one per purchase of this GameManage.
        RunPanelDic.Add(panel, "RunPanel_" + runPanelId++);
        // A level-1 boat bought onto grid 4 is saved as "1_4_0": not on the runway.
        PlayerPrefs.SetString(RunPanelDic[panel], level + "_" + GetGridId(grid) + "_0");
        GMMoney?.Invoke(money);
        QuickCompound?.Invoke();
        // Returns the next price as text: after the first level-1 purchase (100), this is "200".
        return MoneyString(GetPanelBigNumner(level, true));
    }

    public int GetGridId(DragRunWith grid) => Array.IndexOf(GridList, grid);

    //已达到的最高船等级
    public int GetHightLevePanel() => PlayerPrefs.GetInt("Game_HightLevePanel", 1);

    //解锁新等级的船, -1 只刷新
    public void UnlockAirplane(int level)
    {
        // The stored highest level only ever rises; smaller values, and -1, just refresh through
        // QuickCompound.
        if (level > GetHightLevePanel())
            PlayerPrefs.SetInt("Game_HightLevePanel", level);
        QuickCompound?.Invoke();
    }
}
