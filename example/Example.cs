// The host: plays the part that the Unity engine plays for the game's scripts. It builds the scene
// in the stand-in engine and turns typed commands into the player's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The game's scene and the player's commands.
/// </summary>
public class Example
{
    /// <summary>
    /// Run splits a line on single spaces. Grid numbers for drag are 0-based indexes into GridList,
    /// while shop numbers for buy run from 1 to 4, so "drag 0 grid 1" drags the boat standing on
    /// grid 0.
    /// </summary>
    public const string Help = "commands: start | quick | award | buy X | drag N grid M | drag N runway | drag N appman | wait S | push PATH | pop | pop destroy | log TEXT | esc | tap | quit";
    public EventMoneyText Money;
    public GameManage Manage;
    public DragRunWith Runway;
    public AudioManage Audio;

    /// <summary>
    /// The parent is set before the component is added. A script under a prefab is then out of the
    /// scene and is not woken, while one under the canvas gets Awake and OnEnable at once, before
    /// Build assigns its fields.
    /// </summary>
    private static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        GameObject obj = new GameObject(name);
        if (parent != null)
            obj.transform.SetParent(parent, false);
        return obj.AddComponent<T>();
    }

    // A prefab under a Resources path, taken out of the scene before its scripts are added.
    private static GameObject Asset(string path)
    {
        // The object takes the last path segment as its name, so "Model/Boat" gives "Boat"; a path
        // without '/' is used whole, because LastIndexOf gives -1.
        GameObject obj = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Engine.AddAsset(path, obj);
        return obj;
    }

    /// <summary>
    /// Placeholder sprites named by index: Blank("Store", 2) gives Store0 and Store1.
    /// </summary>
    private static Sprite[] Blank(string name, int count) => Enumerable.Range(0, count).Select(i => new Sprite { name = name + i }).ToArray();

    // A fresh game: scene, prefabs and empty PlayerPrefs, after the first frame.
    public static Example Build()
    {
        // Destroys every scene object and drops scripts, assets and PlayerPrefs, so each Build
        // starts with no saved boats, prices or levels.
        Engine.Clear();
        Example e = new Example();
        Transform canvas = Add<Canvas>("Canvas", null).transform;
        // The Log Text hangs under a prefab, which is out of the scene, so Screen's
        // FindObjectsOfType does not list it.
        Add<Text>("Log", Asset(PrefabPath.UI_LogText).transform);
        foreach (string path in new[] { PrefabPath.UI_Pach + "PanelA", PrefabPath.UI_Pach + "PanelB" })
        {
            GameObject panel = Asset(path);
            panel.AddComponent<CanvasGroup>();
            panel.AddComponent<UIBase>();
        }
        GameObject boat = Asset(PrefabPath.Model_Pach + "Boat");
        boat.AddComponent<Image>();
        boat.AddComponent<DragMe>();
        // Drag sends this child's collider, at child index 0, to Appman; boats cloned from the
        // prefab keep the child.
        Add<Collider>("icon", boat.transform);

        EventMoneyText money = e.Money = Add<EventMoneyText>("EventMoneyText", canvas);
        money.SumMeneyText = new[] { Add<Text>("Money", canvas) };
        money.TimeMeneyText = Add<Text>("Revenue", canvas);
        money.LeveText = Add<Text>("Level", canvas);
        money.ExpImage = Add<Image>("Exp", canvas);
        money.QuickBuyText = Add<Text>("QuickBuy", Add<Image>("QuickBuyButton", canvas).transform);
        money.QuickBuyImage = Add<Image>("QuickBuyIcon", canvas);
        money.StartPane = Add<Image>("StartPane", canvas).gameObject;

        // GameManage is added as a scene root, so its Awake sets GameManage.Instance at once. Its
        // Start, which reads PanelGrilList, waits for the frame at the end of Build.
        GameManage gm = e.Manage = Add<GameManage>("GameManage", null);
        gm.GridList = new DragRunWith[12];
        for (int i = 0; i < gm.GridList.Length; i++)
        {
            gm.GridList[i] = Add<DragRunWith>("Grid", canvas);
            // Four columns by three rows: grid 5 sits at (1, 1) and grid 11 at (3, 2).
            gm.GridList[i].transform.localPosition = new Vector3(i % 4, i / 4, 0);
        }
        gm.TheStartingPointOfRunwayList = new List<Transform>();
        for (int i = 0; i < 10; i++)
        {
            GameObject point = new GameObject("RunwayStart" + i);
            // Only the first starting point is active, so as built the runway holds one boat,
            // EnterRunway refuses a second, and the text below starts at 0/1.
            point.SetActive(i == 0);
            gm.TheStartingPointOfRunwayList.Add(point.transform);
        }
        gm.Appman = Add<DragRunWith>("Appman", canvas).gameObject;
        gm.Appman.AddComponent<Animator>();
        gm.Store = Add<Image>("Store", canvas);
        gm.StoreImage = Blank("Store", 2);
        gm.Store.sprite = gm.StoreImage[0];
        gm.Award = Add<Image>("Award", canvas).gameObject;
        gm.Award.SetActive(false);
        gm.RunIngPanelNumText = Add<Text>("Runway", canvas);
        gm.RunIngPanelNumText.text = "0/1";
        gm.PanelPrefab = boat;
        gm.PanelGrilList = new PanelGril[4];
        for (int i = 0; i < gm.PanelGrilList.Length; i++)
        {
            // Shop1 to Shop4 match the commands buy 1 to buy 4.
            PanelGril shop = gm.PanelGrilList[i] = Add<PanelGril>("Shop" + (i + 1), canvas);
            shop.PanelImage = Add<Image>("Image", shop.transform);
            shop.Coin = Add<Image>("Coin", shop.transform);
            shop.PriceText = Add<Text>(shop.name + "Price", shop.transform);
            shop.BuyBtn = Blank("Buy", 4);
            shop.Buy_L = Add<Image>("Lock", shop.transform);
            shop.Buy_Btn = Add<Image>("Buy", shop.transform);
        }

        // The drop target for "drag N runway".
        e.Runway = Add<DragRunWith>("DragRunPlane", canvas);
        e.Audio = Add<AudioManage>("AudioManage", null);
        // AudioManage.Play sets this source's clip, and Screen prints that clip's name as the
        // sound.
        e.Audio.gameObject.AddComponent<AudioSource>();
        e.Audio.Clips = Enumerable.Range(0, 6).Select(i => new AudioClip { name = "Clip" + i }).ToArray();
        // In this first frame every script in the scene gets Start. deltaTime is 0, so no income
        // is paid.
        Engine.Frame(0);
        return e;
    }

    // One typed command, then one frame of 0 s.
    public void Run(string line)
    {
        // An empty line gives one empty word and falls through to the help text. Missing or
        // non-numeric words throw, and Main prints the exception.
        string[] w = line.Trim().Split(' ');
        try
        {
            switch (w[0])
            {
                case "start":
                    Money.StartPaneClick();
                    break;
                case "quick":
                    Money.OnclickQuick();
                    break;
                case "award":
                    Money.Award();
                    break;
                case "buy":
                    Manage.PanelGrilList[int.Parse(w[1]) - 1].BuyS();
                    break;
                case "drag":
                    // The target is the boat on grid M if there is one, so the drop can merge, and
                    // otherwise grid M itself. An empty grid N leaves no boat, and Drag throws.
                    DragRunWith grid = w[2] == "grid" ? Manage.GridList[int.Parse(w[3])] : null;
                    GameObject target = w[2] == "runway" ? Runway.gameObject : w[2] == "appman" ? Manage.Appman
                        : grid.OtherDrop != null ? grid.OtherDrop.gameObject : grid.gameObject;
                    Drag(Manage.GridList[int.Parse(w[1])].OtherDrop, target);
                    break;
                case "wait":
                    // Ten frames of 0.1 s for each second asked, so GameManage.Update accumulates
                    // the time and pays income as it passes whole seconds.
                    for (int i = 0; i < int.Parse(w[1]) * 10; i++)
                        Engine.Frame(0.1f);
                    break;
                case "push":
                    UIManager.Instance.PushPanel(w[1]);
                    break;
                case "pop":
                    UIManager.Instance.PopPanel(w.Length > 1 && w[1] == "destroy");
                    break;
                case "log":
                    // Cuts the four characters "log " from the front of the trimmed line.
                    UIManager.Instance.Log(line.Trim().Substring(4));
                    break;
                case "esc":
                    // The key is set before the direct call so that TouchBlankOrEsc sees it; the
                    // frame in finally clears it again.
                    Input.keyUp = KeyCode.Escape;
                    UIManager.Instance.TouchBlankOrEsc();
                    break;
                case "tap":
                    Input.mouseButtonDown = true;
                    UIManager.Instance.TouchBlankOrEsc();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }
        finally
        {
            // Runs even when the command throws, so newly created scripts get Start and this
            // command's input is cleared before the next command.
            Engine.Frame(0);
        }
    }

    // As Unity's EventSystem does: begin and drag on the boat, drop on what lies under the pointer, end.
    private void Drag(DragMe boat, GameObject target)
    {
        // pointerDrag is how DragMe.OnDrop on the target finds the boat being dragged.
        PointerEventData data = new PointerEventData { pointerDrag = boat.gameObject };
        boat.OnBeginDrag(data);
        // Moves the pointer onto the target's world x and y, so OnDrag places the boat there.
        data.position = new Vector2(target.transform.position.x, target.transform.position.y);
        boat.OnDrag(data);
        if (target == Manage.Appman)
            target.SendMessage("OnTriggerEnter", boat.transform.GetChild(0).GetComponent<Collider>());
        // The first drop handler on the target decides the outcome: a boat merges, a grid or the
        // runway handles it itself. A target with no handler throws a NullReferenceException.
        target.GetComponent<IDropHandler>().OnDrop(data);
        // Ends the drag. After a merge or a deletion this destroys the boat; otherwise it snaps
        // the boat back above its grid.
        boat.OnEndDrag(data);
    }

    private static string Shown(GameObject obj) => obj.activeSelf ? "shown" : "hidden";

    public string Screen()
    {
        StringBuilder s = new StringBuilder();
        // Lists only Texts under active scene roots, in scene order.
        foreach (Text text in Object.FindObjectsOfType<Text>())
            s.AppendLine(text.name + ": " + text.text);
        s.AppendLine("Exp: " + Money.ExpImage.fillAmount);
        // One token per grid in index order: "-" for an empty grid, else the boat's level, with
        // "*" when it is on the runway, such as "2 1* - -".
        s.AppendLine("Grid: " + string.Join(" ", Manage.GridList.Select(g => g.OtherDrop == null ? "-"
            : Manage.GetPanelLeve(g.OtherDrop.gameObject) + (g.OtherDrop.RunningPlane == null ? "" : "*"))));
        s.AppendLine("StartPane: " + Shown(Money.StartPane) + "  Award: " + Shown(Manage.Award) + "  Store: " + Manage.Store.sprite.name);
        s.AppendLine("Appman: " + Manage.Appman.GetComponent<Animator>().stateName + "  Sound: " + Audio.GetComponent<AudioSource>().clip?.name
            + "  Panel: " + UIManager.Instance.TryGetTopUIBase()?.name);
        return s.ToString();
    }

    static void Main()
    {
        Example game = Build();
        Console.WriteLine(Help);
        Console.WriteLine(game.Screen());
        // Stops at end of input or at "quit". Every other line, even one whose command throws, is
        // followed by a redrawn screen.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            try
            {
                game.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
            Console.WriteLine(game.Screen());
        }
    }
}
