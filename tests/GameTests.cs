/*
 * Tests that drive a built game scene through text commands given to Example.Run, then read its
 * state: money and level texts, grid slots, PlayerPrefs records, the current audio clip and log
 * texts. Each test gets its own Example from the field initializer, because xUnit builds a new
 * class instance for every test. Parallel runs are turned off for the assembly because the helpers
 * read global state such as PlayerPrefs, FindObjectsOfType and UIManager.Instance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, each on a fresh scene that the example builds, driven by its commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Rebuilt for every test, so no test sees boats, money or panels left by another.
    /// </summary>
    private readonly Example g = Example.Build();

    /// <summary>
    /// Commands run in order, and each one sees the state the earlier ones left: two "quick" buys
    /// fill slots 0 and 1 before a drag between them.
    /// </summary>
    private void Run(params string[] lines)
    {
        foreach (string line in lines)
            g.Run(line);
    }
    /// <summary>
    /// Null when the slot is empty, which tests check after a move, a merge or a recycle.
    /// </summary>
    private DragMe Boat(int slot) => g.Manage.GridList[slot].OtherDrop;
    private int Level(int slot) => g.Manage.GetPanelLeve(Boat(slot).gameObject);
    /// <summary>
    /// Reads the PlayerPrefs string stored under the key the manager keeps for this slot's boat.
    /// </summary>
    private string Record(int slot) => PlayerPrefs.GetString(g.Manage.RunPanelDic[Boat(slot).gameObject]);
    private AudioClip Sound => g.Audio.GetComponent<AudioSource>().clip;
    private string Money => g.Money.SumMeneyText[0].text;
    /// <summary>
    /// Matches any Text named "Log" in the loaded scene with exactly this text, so it stays true
    /// until that object is gone.
    /// </summary>
    private static bool Logged(string text) => Object.FindObjectsOfType<Text>().Any(t => t.name == "Log" && t.text == text);

    [Fact]
    public void StartShowsTheStateAndTheStartWindowCloses()
    {
        Assert.Equal(new[] { "1K", "0/s", "1", "100", "船5级解锁" },
            new[] { Money, g.Money.TimeMeneyText.text, g.Money.LeveText.text, g.Money.QuickBuyText.text, g.Manage.PanelGrilList[0].PriceText.text });
        Run("start");
        Assert.False(g.Money.StartPane.activeSelf);
        Assert.Same(g.Audio.Clips[0], Sound);
    }

    [Fact]
    public void QuickBuyBuysALevelOneBoatWhileMoneyLasts()
    {
        // Turning the money object off and on must leave the start intact: one quick buy at 100
        // still takes 1K down to 900.
        g.Money.gameObject.SetActive(false);
        g.Money.gameObject.SetActive(true);
        Run("quick");
        Assert.Equal("900", Money);
        Assert.Equal(1, Level(0));
        Assert.Equal("200", g.Money.QuickBuyText.text);
        Assert.Same(g.Audio.Clips[1], Sound);
        // Money runs out before a fifth boat is bought, so slot 4 stays empty.
        Run("quick", "quick", "quick", "quick");
        Assert.True(Logged("金币不足 无法购买"));
        Assert.Null(Boat(4));
    }

    [Fact]
    public void DragToAnEmptySlotMovesTheBoat()
    {
        Run("quick", "drag 0 grid 3");
        Assert.Null(Boat(0));
        Assert.Equal("1_3_0", Record(3));
    }

    [Fact]
    public void BoatsOfOneLevelMergeAndOthersGoBack()
    {
        // Merging two level-one boats empties slot 0, makes slot 1 level 2 and fills the
        // experience bar halfway.
        Run("quick", "quick", "drag 0 grid 1");
        Assert.Null(Boat(0));
        Assert.Equal(2, Level(1));
        Assert.Equal(0.5f, g.Money.ExpImage.fillAmount);
        // A level-one boat dropped on a level-two boat does not merge; it returns to slot 0's x
        // position.
        Run("quick", "drag 0 grid 1");
        Assert.Equal(new[] { 1, 2 }, new[] { Level(0), Level(1) });
        Assert.Equal(g.Manage.GridList[0].transform.position.x, Boat(0).transform.position.x);
    }

    [Fact]
    public void RunwayHoldsOneBoatAndPaysEachSecond()
    {
        Run("quick", "quick", "drag 0 grid 1", "quick", "drag 1 runway");
        Assert.Equal("1/1", g.Manage.RunIngPanelNumText.text);
        Assert.Equal("2_1_1", Record(1));
        Run("drag 0 runway");
        Assert.True(Logged("跑道上没有空位"));
        Assert.Null(Boat(0).RunningPlane);
        // Money is 400 because three quick buys left 1000; with the first at 100 and the second at
        // 200, the third cost 300.
        Run("drag 1 grid 5");
        Assert.Null(Boat(5));
        Assert.Equal("400", Money);
        // Two seconds at the shown 10/s add 20, so 400 becomes 420.
        Run("wait 2");
        Assert.Equal("420", Money);
        Assert.Equal("10/s", g.Money.TimeMeneyText.text);
    }

    [Fact]
    public void RecyclerRemovesTheBoat()
    {
        // Recycling also deletes the boat's "RunPanel_0" record.
        Run("quick", "drag 0 appman");
        Assert.Null(Boat(0));
        Assert.False(PlayerPrefs.HasKey("RunPanel_0"));
        Assert.Equal("Appman", g.Manage.Appman.GetComponent<Animator>().stateName);
    }

    [Fact]
    public void TwoMergesLevelUpAndOpenARunwayPlace()
    {
        // Two merges move the player from level 1 to 2, reset the bar, open a second runway place
        // and show the award panel.
        Run("quick", "quick", "drag 0 grid 1", "quick", "quick", "drag 0 grid 2");
        Assert.Equal("2", g.Money.LeveText.text);
        Assert.Equal(0, g.Money.ExpImage.fillAmount);
        Assert.True(g.Manage.TheStartingPointOfRunwayList[1].gameObject.activeSelf);
        Assert.Equal("0/2", g.Manage.RunIngPanelNumText.text);
        Assert.True(g.Manage.Award.activeSelf);
        Run("award");
        Assert.False(g.Manage.Award.activeSelf);
        Assert.Same(g.Audio.Clips[5], Sound);
        // GetNowAllExp(3) is 18, which is 4 + 6 + 8, the sum of the first three level costs.
        Assert.Equal(new[] { 4, 6, 8, 10, 13 }, Enumerable.Range(1, 5).Select(EventMoneyText.GetLevelExps));
        Assert.Equal(18, EventMoneyText.GetNowAllExp(3));
    }

    [Fact]
    public void ShopEntryOpensAtItsLevelAndSellsWhileMoneyLasts()
    {
        // Entry 0 began with a level-5 unlock note, so it is locked until UnlockAirplane(5) and
        // then shows a price of 100.
        Run("buy 1");
        Assert.True(Logged("未解锁"));
        g.Manage.UnlockAirplane(5);
        Text price = g.Manage.PanelGrilList[0].PriceText;
        Assert.Equal("100", price.text);
        Run("buy 1");
        Assert.Equal(1, Level(0));
        Assert.Equal("200", price.text);
        Run("quick", "quick", "quick", "buy 1");
        Assert.True(Logged("金币不够"));
        Assert.Null(Boat(4));
    }

    [Fact]
    public void MoneyStringCutsToTwoDecimalsPerThousand()
    {
        string[] texts = new[] { 0, 950, 1500, 1239, 2000000 }.Select(n => g.Manage.MoneyString(new BigNumber(n))).ToArray();
        Assert.Equal(new[] { "", "950", "1.5K", "1.23K", "2M" }, texts);
        // The second argument gives the same text as 1,500,000, while 1239 above is cut to 1.23K,
        // not rounded.
        Assert.Equal("1.5M", g.Manage.MoneyString(new BigNumber(1500, 1)));
    }

    [Fact]
    public void PanelsStackHideAndResume()
    {
        const string a = PrefabPath.UI_Pach + "PanelA", b = PrefabPath.UI_Pach + "PanelB";
        // Popping an empty manager must not throw, and a separate manager pushes and shows panels
        // on its own.
        new UIManager().PopPanel();
        UIManager fresh = new UIManager();
        fresh.PushPanel(a);
        Assert.True(fresh.TryGetTopUIBase().gameObject.activeSelf);

        UIManager ui = UIManager.Instance;
        Run("push " + a, "push " + b);
        UIBase panelA = ui.TryGetUIBase(a), panelB = ui.TryGetTopUIBase();
        Assert.False(panelA.gameObject.activeSelf);
        Run("pop");
        Assert.False(panelB.gameObject.activeSelf);
        Assert.True(panelA.gameObject.activeSelf);
        // Pushing B again reuses the cached instance and shows it again.
        Run("push " + b);
        Assert.Same(panelB, ui.TryGetTopUIBase());
        Assert.True(panelB.gameObject.activeSelf);
        // "esc" and "tap" each pop one panel, the same as "pop".
        Run("esc");
        Assert.Same(panelA, ui.TryGetTopUIBase());
        Run("tap");
        Assert.Null(ui.TryGetTopUIBase());
        // "pop destroy" destroys the panel, so Unity's null check on panelA holds and the next
        // push builds a new one.
        Run("push " + a, "pop destroy");
        Assert.True(panelA == null);
        Run("push " + a);
        Assert.NotSame(panelA, ui.TryGetTopUIBase());
        Run("pop");
        // A panel destroyed outside the manager is rebuilt on the next push, and that new one is
        // reused afterwards.
        Object.Destroy(ui.TryGetUIBase(a).gameObject);
        Run("push " + a);
        UIBase panelA3 = ui.TryGetTopUIBase();
        Run("pop", "push " + a);
        Assert.Same(panelA3, ui.TryGetTopUIBase());
        Object.Destroy(panelA3.gameObject);
        // Popping with destroy after the last panel leaves the stack empty without failing.
        Run("push " + a, "pop destroy", "pop destroy");
        Assert.Null(ui.TryGetTopUIBase());
    }

    [Fact]
    public void LogFloatsUnderTheCanvasThenGoes()
    {
        Run("log hi");
        // The log text sits two levels below the object named Canvas and is gone two seconds
        // later.
        Assert.Equal("Canvas", Object.FindObjectsOfType<Text>().Single(t => t.text == "hi").transform.parent.parent.name);
        Run("wait 2");
        Assert.False(Logged("hi"));
    }
}
